/*
 * Holds inlay item rows read from Lua, each keyed by one integer id. A row carries the inlay kind,
 * the compose, inlay and strike coin costs, a player bonus list and one attribute list per
 * equipment slot. KeyDesc.Init and ValDesc.Init parse a row's key and value columns from Lua stack
 * slots. The table indexer finds a row by building a probe key with KeyDesc.GenKey. Suit ids are
 * not read from the row; they are added afterwards through AddSuitID.
 */
using System.Collections.Generic;

namespace Assets.Script.LuaSupport.LuaDataTable
{
    //储存对应镶嵌精魄id的根据物品装备类型给出的全部属性（索引等同装备类型0~max-1 0为武器）
	public class InlayItemLuaTable : LuaTableReader<InlayItemLuaTable, InlayItemLuaTable.KeyDesc, InlayItemLuaTable.ValDesc>
	{
        public const LuaTableType TableType = LuaTableType.InlayItem;

        /// <summary>
        /// Resolves through LuaDataTableProxy on every access, and the as cast yields null if the
        /// entry registered for InlayItem is another table type.
        /// </summary>
        public static InlayItemLuaTable Inst { get { return LuaDataTableProxy.Inst[LuaTableType.InlayItem] as InlayItemLuaTable; } }
        public InlayItemLuaTable.ValDesc this[int id] 
        {
            get 
            {
                // GenKey hands back one shared static KeyDesc, so the key here is only a lookup
                // probe for ContainsKey and the index, and it is not kept.
                var key = KeyDesc.GenKey(id);
                // An unknown id returns null rather than throwing, so callers must null-check the
                // result.
                if (!mTableDatas.ContainsKey(key))
                    return null;
                var val = mTableDatas[key];
                return val;
            }
        }

		public class KeyDesc : LuaTableKeyValue
		{
            /// <summary>
            /// The single probe instance that GenKey reuses. Every GenKey call overwrites its id,
            /// so a key returned earlier changes too and must never be stored in a dictionary.
            /// </summary>
            private static KeyDesc CackeKey = new KeyDesc();
            public override int Count { get { return 1; } }

            internal int id = -1;
            public override bool Init(UniLua.StkId[] ps)
            {
                // Column 0 must read as a number into id; otherwise the row is rejected with false
                // and no hash is set.
                if (!ps[0].V.ReadNumber(out id)) return false;
                GenHashCode();
                return true;
            }

            private void GenHashCode()
            {
                // The hash is the id itself, so id 3005 hashes to 3005.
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
            /// <summary>
            /// Stays max unless the first column is exactly 0 or 1.
            /// </summary>
            private 镶嵌物品类型 type = 镶嵌物品类型.max;
            private byte compNeedNum;
            private int compedItemID;
            private int compNeedCoin;
            private int inlayNeedCoin;
            private int strikeNeedCoin;
            private Assets.Script.Tools.TwoData<byte, double>[] addAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inWeaponAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inHeadAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inBodyAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inHandAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inLegAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inNickAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inRingAttrs;
            private Assets.Script.Tools.TwoData<byte, double>[] inFootAttrs;
            /// <summary>
            /// Init does not fill this list; it starts empty and grows only through AddSuitID.
            /// </summary>
            private List<int> suitIDs = new List<int>();

            /// <summary>
            /// Fifteen value columns, which Init reads in order at indexes 0 through 14.
            /// </summary>
            public override int Count { get { return 15; } }

            public override bool Init(UniLua.StkId[] ps)
            {
                int index = 0;
                int t = -1;
                // Column 0 selects the kind: 0 gives 宝石, 1 gives 咒文, and any other number leaves
                // type at max without failing.
                if (!ps[index++].V.ReadNumber<int>(out t))
                    return false;
                if (t == 0)
                    type = 镶嵌物品类型.宝石;
                else if (t == 1)
                    type = 镶嵌物品类型.咒文;

                // Columns 1 to 5 are the compose item count, the produced item id, compose coins,
                // inlay coins and strike coins. The first column that fails to read stops Init
                // with false, and fields read before it stay set.
                if (!ps[index++].V.ReadNumber<byte>(out compNeedNum))
                {
                    return false;
                }
                
                if (!ps[index++].V.ReadNumber<int>(out compedItemID))
                {
                    return false;
                }
                if (!ps[index++].V.ReadNumber<int>(out compNeedCoin))
                {
                    return false;
                }
                if (!ps[index++].V.ReadNumber<int>(out inlayNeedCoin))
                {
                    return false;
                }
                if (!ps[index++].V.ReadNumber<int>(out strikeNeedCoin))
                {
                    return false;
                }
                // Columns 6 to 11 hold the player bonus list, then the weapon, head, body, hand
                // and leg lists.
                if (!ps[index++].V.ReadPropDataArray(out addAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inWeaponAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inHeadAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inBodyAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inHandAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inLegAttrs))
                {
                    return false;
                }
                // Column 12 is the foot list, ahead of the 项链 list at 13 and the 戒指 list at 14, so
                // the Lua row must use this order.
                if (!ps[index++].V.ReadPropDataArray(out inFootAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inNickAttrs))
                {
                    return false;
                }
                if (!ps[index++].V.ReadPropDataArray(out inRingAttrs))
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// 镶嵌物品类型（最主要的属性）
            /// </summary>
            public 镶嵌物品类型 InlayType
            {
                get 
                {
                    return type;
                }
            }

            /// <summary>
            /// 镶嵌物品对玩家的加成
            /// </summary>
            public Assets.Script.Tools.TwoData<byte, double>[] AddAttrs
            {
                get { return addAttrs; }
            }

            //镶嵌物品对装备的加成（根据装备类型）
            public Assets.Script.Tools.TwoData<byte, double>[] this[Assets.Script.Text.装备物品类型 t]
            {
                get
                {
                    // Maps each listed equipment type to its own column. Any other value, such as
                    // max, falls back to the player bonus list AddAttrs.
                    switch (t)
                    {
                        case Assets.Script.Text.装备物品类型.武器:
                            return inWeaponAttrs;
                        case Assets.Script.Text.装备物品类型.头部:
                            return inHeadAttrs;
                        case Assets.Script.Text.装备物品类型.胸部:
                            return inBodyAttrs;
                        case global::Assets.Script.Text.装备物品类型.手部:
                            return inHandAttrs;
                        case global::Assets.Script.Text.装备物品类型.腿部:
                            return inLegAttrs;
                        case global::Assets.Script.Text.装备物品类型.项链:
                            return inNickAttrs;
                        case global::Assets.Script.Text.装备物品类型.戒指:
                            return inRingAttrs;
                        case global::Assets.Script.Text.装备物品类型.脚部:
                            return inFootAttrs;
                        default:
                            return addAttrs;
                    }
                }
            }

            /// <summary>
            /// 镶嵌物品配合其他item可以合成的套装数组
            /// </summary>
            public List<int> SuitIDs
            {
                get
                {
                    return suitIDs;
                }
            }

            /// <summary>
            /// 添加镶嵌精魄可以合成的套装id
            /// </summary>
            /// <param name="id"></param>
            public void AddSuitID(int id)
            {
                // Ids already present are ignored, so registering the same suit id twice keeps the
                // list free of duplicates.
                if (!suitIDs.Contains(id))
                    suitIDs.Add(id);
            }


            /// <summary>
            /// Returns the same field as InlayType.
            /// </summary>
            public 镶嵌物品类型 InlayItemType
            {
                get { return type; }
            }

            public byte CompNeedItemNum { get { return compNeedNum; } }
            public int CompProductItemID { get { return compedItemID; } }
            public int CompNeedCoins { get { return compNeedCoin; } }
            
            public int InlayNeedCoins { get { return inlayNeedCoin; } }

            public int StrikeNeedCoins { get { return strikeNeedCoin; } }
        }
    }

}
