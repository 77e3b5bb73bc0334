/*
 * Loads the login-gift table from Lua data, one row per day number, each row holding three gift
 * lists, one per job. Lookups by day use a shared cached key and give null for missing days. A
 * row's indexer picks the list that belongs to a given 职业类型.
 */
using UnityEngine;
using Assets.Script.Tools;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class D2DLoginGiftLuaTable : LuaTableReader<D2DLoginGiftLuaTable, D2DLoginGiftLuaTable.KeyDesc, D2DLoginGiftLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.D2DLoginGift;

        public D2DLoginGiftLuaTable()
            : base()
        {

        }

        public static D2DLoginGiftLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.D2DLoginGift] as D2DLoginGiftLuaTable;
            }
        }

        /// <summary>
        /// The row count is cast to byte, so more than 255 rows wraps; 256 rows reads as 0.
        /// </summary>
        public byte Count { get { return (byte)mTableDatas.Count; } }

        public ValDesc this[int id]
        {
            get
            {
                // A day with no row gives null; the cached key is reused across calls.
                var key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) { return null; }
                var t = mTableDatas[key];
                return t;
            }
        }


        //key表结构
        public class KeyDesc : LuaTableKeyValue
        {
            protected int day; //id1(4Byte)
            /// <summary>
            /// Shared instance returned by GenKey; its day is overwritten on every call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out day))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            protected void GenHashCode()
            {
                mHashCode = day;
            }

            public override int Count
            {
                get { return 1; }
            }

            internal static KeyDesc GenKey(int day)
            {
                CackeKey.day = day;
                CackeKey.GenHashCode();
                return CackeKey;
            }
            public int Day
            {
                get { return day; }
            }
        }

        //val表结构
        public class ValDesc : LuaTableKeyValue
        {
            Tools.TwoData<int, byte>[] job0Gifts; //0 号职业的礼品奖励 1 礼品编号 2 礼品数量
            Tools.TwoData<int, byte>[] job1Gifts; //1 号职业的礼品奖励 1 礼品编号 2 礼品数量
            Tools.TwoData<int, byte>[] job2Gifts; //2 号职业的礼品奖励 1 礼品编号 2 礼品数量

            public override int Count
            {
                // Matches the three gift columns Init reads, in job order 0, 1, 2.
                get { return 3; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                int i = 0;

                // Any gift column that cannot be read rejects the whole row.
                if (!LuaDataReadHelper.ReadItemConstArray(ps[i++].V, out job0Gifts))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadItemConstArray(ps[i++].V, out job1Gifts))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadItemConstArray(ps[i++].V, out job2Gifts))
                {
                    return false;
                }
                return true;
            }
            public TwoData<int, byte>[] this[职业类型 t]
            {
                get 
                {
                    // Only the three listed jobs map to a column; any other value returns null.
                    switch (t)
                    {
                        case 职业类型.孙悟空: return job0Gifts;
                        case 职业类型.猪八戒: return job1Gifts;
                        case 职业类型.嫦娥: return job2Gifts;
                        default: return null;
                    }
                }
            }
        }
    }
}
