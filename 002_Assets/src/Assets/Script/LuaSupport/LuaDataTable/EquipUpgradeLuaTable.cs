/*
 * Describes equipment upgrade steps from a Lua data table keyed by the pair of equipment id and
 * level. Each row holds a ratio, a money cost, required equipment triples and required item pairs.
 * KeyDesc reads the id from the first key column and the level from the second, then folds both
 * into one hash value. The two-argument indexer builds the same kind of key through the shared
 * GenKey instance and returns null when no row matches.
 */
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.Tools;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EquipUpgradeLuaTable : LuaTableReader<EquipUpgradeLuaTable, EquipUpgradeLuaTable.KeyDesc, EquipUpgradeLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.EquipUpgrade;

        public class KeyDesc : LuaTableKeyValue
        {
            internal byte lv;
            internal int id = -1;
            public override int Count { get { return 2; } }
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[1].V, out lv)) { return false; }
                GenHashCode();
                return true;
            }

            /// <summary>
            /// The level fills the low five decimal digits. For example, id 12 at level 3 gives
            /// 1200003. A byte level never exceeds 255, so it cannot carry into the id part.
            /// </summary>
            private void GenHashCode() { mHashCode = id * 100000 + lv; }

            /// <summary>
            /// Single reusable key instance; both fields are overwritten on every GenKey call.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
            internal static KeyDesc GenKey(int id, byte lv)
            {
                CackeKey.id = id;
                CackeKey.lv = lv;
                CackeKey.GenHashCode();
                return CackeKey;
            }
        }

        public class ValDesc : LuaTableKeyValue
        {
            float incRatio;
            int needMoney;
            ThreeData<int, byte, byte>[] needEquips;
            TwoData<int, byte>[] needItems;

            public override int Count { get { return 4; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;
                if (!LuaDataReadHelper.ReadNumber<float>(ps[pIdx++].V, out incRatio)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out needMoney)) { return false; }
                // Both array columns must parse as their types, and a failure in either one
                // rejects the row.
                if (!LuaDataReadHelper.ReadNumber3Array<int, byte, byte>(ps[pIdx++].V, out needEquips)) { return false; }
                if (!LuaDataReadHelper.ReadItemConstArray(ps[pIdx++].V, out needItems)) { return false; }
                return true;
            }

            public float IncRatio { get { return incRatio; } }
            public int NeedMoney { get { return needMoney; } }
            public ThreeData<int, byte, byte>[] NeedEquips { get { return needEquips; } }
            public TwoData<int, byte>[] NeedItems { get { return needItems; } }
        }

        public static EquipUpgradeLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.EquipUpgrade] as EquipUpgradeLuaTable; } }

        public ValDesc this[int id, byte lv]
        {
            get
            {
                KeyDesc k = KeyDesc.GenKey(id, lv);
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
