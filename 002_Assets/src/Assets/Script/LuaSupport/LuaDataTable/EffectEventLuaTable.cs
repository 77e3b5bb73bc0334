/*
 * Maps each 事件特效类型 value to the effect name, animation names, follow mode, break value and sound
 * ids read from a Lua data table. KeyDesc.Init reads the key column as an int, casts it to the
 * enum, and uses the enum's integer value as the hash code. ValDesc.Init reads five columns in
 * order and returns false as soon as a checked read fails. The indexer probes mTableDatas with the
 * shared GenKey instance and returns null for enum values that have no row.
 */
using UnityEngine;
using Assets.Script.Events;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EffectEventLuaTable : LuaTableReader<EffectEventLuaTable, EffectEventLuaTable.KeyDesc, EffectEventLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.EffectEvent;

        public class KeyDesc : LuaTableKeyValue
        {
            internal 事件特效类型 id = 事件特效类型.max;
            public override int Count { get { return 1; } }
            public override bool Init(StkId[] ps)
            {
                int tmp = 0;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out tmp)) { return false; }
                id = (事件特效类型)tmp;
                GenHashCode();
                return true;
            }

            private void GenHashCode() { mHashCode = (int)id; }

            /// <summary>
            /// Reused by every GenKey call, so the key it returns is overwritten by the next
            /// lookup.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(事件特效类型 id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            string[] animNames;
            int[] sounds;
            string effectName = string.Empty;
            特效跟随方式 followMode = 特效跟随方式.max;
            int breakWhat = -1;

            public override int Count { get { return 5; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;
                effectName = LuaDataReadHelper.ReadUtf8String(ps[pIdx++].V);
                animNames = LuaDataReadHelper.ReadStringArray(ps[pIdx++].V);
                int tmp = -1;
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out tmp)) { return false; }
                // A column value of -1 leaves followMode at 特效跟随方式.max; any other integer is cast
                // straight to the enum.
                if (tmp != -1) { followMode = (特效跟随方式)tmp; }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out breakWhat)) { return false; }
                // The sound array arrives through the out parameter, and a null return value
                // rejects the whole row.
                if (LuaDataReadHelper.ReadNumberArray<int>(ps[pIdx++].V, out sounds) == null) { return false; }
                return true;
            }

            public string Effect { get { return effectName; } }
            public string[] Anims { get { return animNames; } }
            public 特效跟随方式 FollowMode { get { return followMode; } }
            public int Break { get { return breakWhat; } }
            public int[] Sounds { get { return sounds; } }
        }

        public static EffectEventLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.EffectEvent] as EffectEventLuaTable; } }

        public ValDesc this[事件特效类型 t]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(t);
                if (!mTableDatas.ContainsKey(k))
                {
                    return null;
                }
                ValDesc v = mTableDatas[k];
                return v;
            }
        }
    }
}
