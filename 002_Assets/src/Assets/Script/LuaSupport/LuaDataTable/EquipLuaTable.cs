/*
 * Holds equipment data from a 41-column Lua data table keyed by equipment id. It also provides
 * static helpers that map an intensify level to a display colour or hex string, and an equipment
 * slot type to a gamble icon name. ValDesc.Init reads three leading numbers, then hands the
 * running column index to PropDataBase so it can consume its own block of columns. It then reads
 * eight per-slot item cost arrays and one coin cost array. Suit ids are not read from the row and
 * only enter through AddSuitID. Lookups by id return null when no row exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.Tools;
using UniLua;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    public class EquipLuaTable : LuaTableReader<EquipLuaTable, EquipLuaTable.KeyDesc, EquipLuaTable.ValDesc>
    {
        public const LuaTableType TableType = LuaTableType.Equip;

        public class KeyDesc : LuaTableKeyValue
        {
            internal int id = -1;
            public override int Count { get { return 1; } }
            public override bool Init(StkId[] ps)
            {
                if (!LuaDataReadHelper.ReadNumber<int>(ps[0].V, out id)) { return false; }
                GenHashCode();
                return true;
            }

            private void GenHashCode() { mHashCode = id; }

            /// <summary>
            /// Shared probe key; each GenKey call mutates and returns this one instance.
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
            byte intensifyMaxLv;
            int slotMaxNum;
            double maxInt;
            /// <summary>
            /// Created together with the ValDesc so Init can fill it in place; the attribute
            /// indexer reads values back through ValueWithProp.
            /// </summary>
            PropDataBase propData = new PropDataBase();
            int[] unlockSlotNeedCoins;
            List<int> suitIDs = new List<int>();
            List<TwoData<int, byte>[]> unlockSlotNeedItems = new List<TwoData<int, byte>[]>();

            public override int Count { get { return 41; } }
            public override bool Init(StkId[] ps)
            {
                int pIdx = 0;
                if (!LuaDataReadHelper.ReadNumber<byte>(ps[pIdx++].V, out intensifyMaxLv)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<int>(ps[pIdx++].V, out slotMaxNum)) { return false; }
                if (!LuaDataReadHelper.ReadNumber<double>(ps[pIdx++].V, out maxInt)) { return false; }

                // pIdx is passed by ref, so after this call it points at the first column past the
                // property block. The item and coin reads that follow depend on that advanced
                // index.
                if (!propData.ReadLuaData(ps, ref pIdx)) { return false; }

                TwoData<int, byte>[] temp = null;
                // Reads exactly eight item-cost columns and appends one entry per slot, so slots 0
                // to 7 hold the item requirements.
                for (int i = 0; i < 8; i++)
                {
                    if (!LuaDataReadHelper.ReadItemConstArray(ps[pIdx++].V, out temp)) { return false; }
                    unlockSlotNeedItems.Add(temp);
                }

                unlockSlotNeedCoins = LuaDataReadHelper.ReadNumberArray<int>(ps[pIdx++].V, out unlockSlotNeedCoins);
                return true;
            }

            public byte IntensifyMaxLv { get { return intensifyMaxLv; } }
            public int SlotMaxNum { get { return slotMaxNum; } }
            public double MaxInt { get { return maxInt; } }

            public List<int> SuitIDs { get { return suitIDs; } }

            /// <summary>
            /// Skips ids already in the list, so AddSuitID never adds a duplicate.
            /// </summary>
            public void AddSuitID(int id)
            {
                if (!suitIDs.Contains(id))
                {
                    suitIDs.Add(id);
                }
            }

            public double this[属性项类型 t]
            {
                get { return propData.ValueWithProp(t); }
            }
            /// <summary>
            /// 获取解锁对应槽需要的道具id和数量
            /// </summary>
            public TwoData<int, byte>[] GetUnlockSlotNeedItems(byte slot)
            {
                // slot >= 0 always holds for a byte, so only the upper bound matters. With eight
                // item columns, slot 8 or above returns null.
                if (slot >= 0 && slot < unlockSlotNeedItems.Count)
                {
                    return unlockSlotNeedItems[slot];
                }
                return null;
            }

            /// <summary>
            /// 获取解锁对应槽需要的金币数量
            /// </summary>
            public int GetUnlockSlotNeedCoins(byte slot)
            {
                // Out-of-range slots cost 0 coins instead of throwing. The bound is the length of
                // the coin array read from the last column.
                if (slot >= 0 && slot < unlockSlotNeedCoins.Length)
                {
                    return unlockSlotNeedCoins[slot];
                }
                return 0;
            }
        };

        public static EquipLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.Equip] as EquipLuaTable; } }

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

        /// <summary>
        /// Groups intensify levels into five bands: 1–3, 4–6, 7–9, 10–15 and 16–20. Level 0,
        /// negative levels and levels above 20 fall back to white. The RGB values match the hex
        /// strings in GetStLvColorStr (for example 0x86/255 ≈ 0.52), so the two switches have to
        /// change together.
        /// </summary>
        public static Color GetStLvColor(int lv)
        {
            switch (lv)
            {
                case 1:
                case 2:
                case 3:
                    return new Color(0, 1, 0.12f, 1f);
                case 4:
                case 5:
                case 6:
                    return new Color(0, 0.52f, 1, 1);
                case 7:
                case 8:
                case 9:
                    return new Color(1, 0, 1, 1);
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    return new Color(1, 0, 0, 1);
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    // The three-argument Color constructor sets alpha to 1, so this band is as
                    // opaque as the others.
                    return new Color(1, 0.84f, 0);
            }
            return Color.white;
        }

        /// <summary>
        /// The CanEquip colours are white and the CanNotEquip colours red, for both the job check
        /// and the level check.
        /// </summary>
        public static Color CanEquipWithJobColor { get { return Color.white; } }
        public static Color CanNotEquipWithJobColor { get { return Color.red; } }
        public static Color CanEquipWithLvColor { get { return Color.white; } }
        public static Color CanNotEquipWithLvColor { get { return Color.red; } }

        /// <summary>
        /// Returns RRGGBB text with no leading # for the same bands as GetStLvColor. For example,
        /// level 12 gives ff0000 and level 21 gives ffffff.
        /// </summary>
        public static string GetStLvColorStr(int lv)
        {
            switch (lv)
            {
                case 1:
                case 2:
                case 3:
                    return "00ff1e";
                case 4:
                case 5:
                case 6:
                    return "0086ff";
                case 7:
                case 8:
                case 9:
                    return "ff00ff";
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    return "ff0000";
                case 16:
                case 17:
                case 18:
                case 19:
                case 20:
                    return "ffd700";
            }
            return "ffffff";
        }

        /// <summary>
        /// Each of the nine listed slot types maps to a fixed icon name; any other value returns an
        /// empty string.
        /// </summary>
        public static string GetGambleEquipIcon(装备物品类型 t)
        {
            switch (t)
            {
                case 装备物品类型.武器:  return "item_1_3_7";
                case 装备物品类型.头部:  return "item_1_3_6";
                case 装备物品类型.胸部:  return "item_1_3_4";
                case 装备物品类型.手部:  return "item_1_3_3";
                case 装备物品类型.腿部:  return "item_1_4_1";
                case 装备物品类型.脚部:  return "item_1_4_2";
                case 装备物品类型.项链:  return "item_1_3_2";
                case 装备物品类型.戒指:  return "item_1_3_1";
                case 装备物品类型.时装:  return "item_1_3_5";
            }
            return string.Empty;
        }
    }
}
