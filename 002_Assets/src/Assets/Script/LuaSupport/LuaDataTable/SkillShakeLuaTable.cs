/*
 * Maps an integer skill ID to a one-column record holding a shake level byte, found through the ID
 * indexer with a reused lookup key.
 */
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class SkillShakeLuaTable : LuaTableReader<SkillShakeLuaTable, SkillShakeLuaTable.KeyDesc, SkillShakeLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.SkillShake;

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;

            /// <summary>
            /// Shared key that GenKey overwrites on each lookup, valid only until the next call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber(ps[0].V, out id))
                    return false;
                GenHashCode();
                return true;
            }

            private void GenHashCode()
            {
                // The hash code is the ID itself.
                mHashCode = id;
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            byte shakeLv;

            /// <summary>
            /// One column, matching the single read in Init.
            /// </summary>
            public override int Count { get { return 1; } }

            public override bool Init(StkId[] ps)
            {
                int idx = 0;

                if (!LuaDataReadHelper.ReadNumber(ps[idx++].V, out shakeLv))
                    return false;
                return true;
            }

            public byte ShakeLv
            {
                get { return shakeLv; }
            }
        }

        public SkillShakeLuaTable()
        {
        }

        public static SkillShakeLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.SkillShake] as SkillShakeLuaTable; } }

        /// <summary>
        /// Null when no row has this skill ID; otherwise the stored value itself.
        /// </summary>
        public ValDesc this[int skillID]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(skillID);
                if (!mTableDatas.ContainsKey(k))
                    return null;
                return mTableDatas[k];
            }
        }
    }
}
