/*
 * Loads drop-list rows from Lua data, keyed by integer id. Each row gives a count range, candidate
 * item ids, their weights and a weight total. Rows are fetched through a shared cached key, and
 * DropAll tells callers when a row yields every listed item.
 */
using UnityEngine;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class DropListLuaTable : LuaTableReader<DropListLuaTable, DropListLuaTable.KeyDesc, DropListLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.DropList;

        public DropListLuaTable()
            : base()
        {

        }

        public static DropListLuaTable Inst
        {
            get
            {
                return LuaDataTableProxy.Inst[LuaTableType.DropList] as DropListLuaTable;
            }
        }

        public ValDesc this[int id]
        {
            get
            {
                // An id with no row gives null; the cached key is overwritten by the next GenKey
                // call.
                var key = KeyDesc.GenKey(id);
                if (!mTableDatas.ContainsKey(key)) { return null; }
                var t = mTableDatas[key];
                return t;
            }
        }


        //key表结构
        public class KeyDesc : LuaTableKeyValue
        {
            protected int id = -1; //id1(4Byte)
            private static KeyDesc CackeKey = new KeyDesc();

            public override bool Init(UniLua.StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id))
                {
                    return false;
                }
                GenHashCode();
                return true;
            }

            protected void GenHashCode()
            {
                mHashCode = id;
            }

            public override int Count
            {
                get { return 1; }
            }

            internal static KeyDesc GenKey(int id)
            {
                CackeKey.id = id;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        //val表结构
        public class ValDesc : LuaTableKeyValue
        {
            private byte minNum;
            private byte maxNum;
            private int[] itemList;
            private int[] weights;
            private int maxWeight;

            public override int Count
            {
                // Matches the five columns Init reads: minimum count, maximum count, items,
                // weights and max weight.
                get { return 5; }
            }

            public override bool Init(UniLua.StkId[] ps)
            {
                int i = 0;
                // Any failed read, or a null item or weight array, rejects the row.
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[i++].V, out minNum))
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[i++].V, out maxNum))
                {
                    return false;
                }
                itemList = LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out itemList);
                if (itemList == null)
                {
                    return false;
                }
                weights = LuaDataReadHelper.ReadNumberArray<int>(ps[i++].V, out weights);
                if (weights == null)
                {
                    return false;
                }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[i++].V, out maxWeight))
                {
                    return false;
                }
                return true;
            }
            public byte MinNum { get { return minNum; } }
            public byte MaxNum { get { return maxNum; } }
            public int[] ItemList { get { return itemList; } }
            /// <summary>
            /// 是否是必掉所有
            /// </summary>
            public bool DropAll { get { return FullWeight && MinNum == MaxNum && MaxNum == ItemList.Length; } }

            /// <summary>
            /// Sums the weights on each call and compares the total with maxWeight. DropAll needs
            /// this to be true, plus the minimum count equal to the maximum count equal to the
            /// number of items. Example: weights 40 and 60, maxWeight 100, min and max 2 and two
            /// items give DropAll true; with maxWeight 120 it is false.
            /// </summary>
            public bool FullWeight
            {
                get
                {
                    int temp = 0;
                    for (int i = 0; i < weights.Length; ++i)
                    {
                        temp += weights[i];
                    }
                    // A sum above maxWeight also counts as full.
                    return temp >= maxWeight;
                }
            }
        }
    }
}
