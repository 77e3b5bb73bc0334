/*
 * Looks up drop rules loaded from a Lua data table, keyed by one integer id. KeyDesc and ValDesc
 * each parse one row's columns from the Lua stack values passed to Init. The indexer finds a row
 * by building a probe key with KeyDesc.GenKey and checking mTableDatas, and returns null for an
 * absent id instead of throwing.
 */
using UnityEngine;
using Assets.Script.Text;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class DropRuleLuaTable : LuaTableReader<DropRuleLuaTable, DropRuleLuaTable.KeyDesc, DropRuleLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.DropRule;

        public class KeyDesc : LuaTableKeyValue
        {
            /// <summary>
            /// Stays -1 until Init reads the single key column; the id value itself becomes the
            /// hash code.
            /// </summary>
            private int id = -1;
            public override int Count { get { return 1; } }
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) { return false; }
                GenHashCode();
                return true;
            }

            private void GenHashCode() { mHashCode = id; }

            /// <summary>
            /// One shared probe key: every GenKey call overwrites and returns this same instance,
            /// so a returned key is only valid until the next GenKey call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            byte minNum;
            byte maxNum;
            int[] dropGroupIDList;

            public override int Count { get { return 3; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[pIdx++].V, out minNum)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[pIdx++].V, out maxNum)) { return false; }
                dropGroupIDList = LuaDataReadHelper.ReadNumberArray<int>(ps[pIdx++].V, out dropGroupIDList);
                return true;
            }


            public byte MinNum { get { return minNum; } }
            public byte MaxNum { get { return maxNum; } }
            public int[] DropGroupIDList { get { return dropGroupIDList; } }
            /// <summary>
            /// True only when min and max are equal and both match the group count. For example,
            /// min 3, max 3 with three group ids gives true, while min 2, max 3, or min 3, max 3
            /// with four groups, gives false.
            /// </summary>
            public bool DropAll { get { return MinNum == MaxNum && MaxNum == DropGroupIDList.Length; } }
        };

        public static DropRuleLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.DropRule] as DropRuleLuaTable; } }

        public ValDesc this[int id]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id);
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
