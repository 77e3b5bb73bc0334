/*
 * Reads vitality gift rows keyed by an integer vitality value, each holding one array of gift ids
 * indexed by job. Lookups go through one reused static key and return null for vitality values
 * that have no row. The job indexer returns -1 where no gift is set.
 */
namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class VitalityGiftLuaTable : LuaTableReader<VitalityGiftLuaTable, VitalityGiftLuaTable.KeyDesc, VitalityGiftLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.VitalityGift;
        public VitalityGiftLuaTable() { }

        public static VitalityGiftLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.VitalityGift] as VitalityGiftLuaTable; } }

        /// <summary>
        /// Row count cast to byte, so it wraps above 255 rows.
        /// </summary>
        public byte Count { get { return (byte)mTableDatas.Count; } }
        public class KeyDesc : LuaTableKeyValue
        {
            int vitVal;
            public KeyDesc() { }

            static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out vitVal)) return false;
                GenHashCode();
                return true;
            }
            void GenHashCode()
            {
                mHashCode = vitVal;
            }
            /// <summary>
            /// Overwrites and returns the shared key, so the result must not be kept past the next
            /// call.
            /// </summary>
            internal static KeyDesc GenKey(int vitVal)
            {
                CackeKey.vitVal = vitVal;
                CackeKey.GenHashCode();
                return CackeKey;
            }

            public int Value { get { return vitVal; } }
        }
        public class ValDesc : LuaTableKeyValue
        {
            int[] gifts;

            public ValDesc() { }

            public override int Count { get { return 1; } }
            public override bool Init(UniLua.StkId[] ps)
            {
                int idx = 0;
                // The read result is not checked and Init always returns true, so a row may end up
                // with null gifts.
                gifts = LuaDataReadHelper.ReadNumberArray<int>(ps[idx++].V, out gifts);

                return true;
            }

            public int this[职业类型 t]
            {
                get
                {
                    // Uses the job's enum value as the index; e.g. gifts {5, 6, 7} and a job
                    // valued 1 give 6. Null gifts, or an index outside the array, give -1.
                    if (gifts == null || (int)t < 0 || (int)t >= gifts.Length) return -1;
                    return gifts[(int)t];
                }
            }
        }
        /// <summary>
        /// Null when no row has this vitality value.
        /// </summary>
        public ValDesc this[int id]
        {
            get
            {
                KeyDesc key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) return null;
                ValDesc r = mTableDatas[key];
                return r;
            }
        }
    }
}
