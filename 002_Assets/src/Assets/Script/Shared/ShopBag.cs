/*
 * Decodes shop data from network streams into three kinds of records: gamble shop items keyed by a
 * short index, mall goods split into a main list and an arena list by their shop type in
 * ShopLuaTable, and a table of free goods with a wait value. Each record class reads its own
 * fields in a fixed order from the stream. SharedShopBag calls those constructors in its Read
 * methods and exposes the results through getters. Every Read method clears what it fills before
 * reading, and ReadItemMallItem also clears the free list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Tools;
using Assets.Script.Network;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;

namespace Assets.Script.Shared
{
    public class GambleItemData
    {
        short index;
        物品类型 itemType;
        int subType;
        货币类型 moneyType;
        int price;

        /// <summary>
        /// Reads four ints in order: item type, sub type, currency type and price. The index is
        /// read by the caller and passed in, so the stream must already be past it.
        /// </summary>
        public GambleItemData(short idx, Stream s)
        {
            index = idx;
            int t = 0;
            StreamUtils.Read(s, out t);
            itemType = (物品类型)t;
            StreamUtils.Read(s, out subType);
            StreamUtils.Read(s, out t);
            moneyType = (货币类型)t;
            StreamUtils.Read(s, out price);
        }

        /// <summary>
        /// 商城物品的索引
        /// </summary>
        public short Index
        {
            get { return index; }
        }

        /// <summary>
        /// 物品ID
        /// </summary>
        public 物品类型 ItemType
        {
            get { return itemType; }
        }

        /// <summary>
        /// 物品类型
        /// </summary>
        public int SubType
        {
            get { return subType; }
        }

        /// <summary>
        /// 装备物品类型
        /// </summary>
        public 装备物品类型 EquipPart
        {
            // The sub type is read as an equipment part only for equipment items; every other item
            // reports max.
            get { return (ItemType == 物品类型.装备) ? (装备物品类型)subType : 装备物品类型.max; }
        }

        /// <summary>
        /// 物品价格类型
        /// </summary>
        public 货币类型 PriceType
        {
            get { return moneyType; }
        }

        /// <summary>
        /// 物品价格
        /// </summary>
        public int Prices
        {
            get { return price; }
        }
    }

    /// <summary>
    /// 商城物品数据接口
    /// </summary>
    public class ItemMallData
    {
        int goodsId;
        string name;
        string desc;
        int itemId;
        int num;
        货币类型 moneyType;
        int price;
        double dratio;
        int dprice;

        /// <summary>
        /// Field order on the stream is fixed: goods id, name, description, item id, count,
        /// currency type as an int, price, exchange ratio as a double, and exchange price. Reading
        /// one field out of order misaligns every later item.
        /// </summary>
        public ItemMallData(Stream s)
        {
            StreamUtils.Read(s, out goodsId);
            StreamUtils.Read(s, out name);
            StreamUtils.Read(s, out desc);
            StreamUtils.Read(s, out itemId);
            StreamUtils.Read(s, out num);
            int t = -1;
            StreamUtils.Read(s, out t);
            moneyType = (货币类型)t;
            StreamUtils.Read(s, out price);
            StreamUtils.Read(s, out dratio);
            StreamUtils.Read(s, out dprice);
        }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int GoodsID
        {
            get { return goodsId; }
        }

        /// <summary>
        /// 商品名
        /// </summary>
        public string Name
        {
            get { return name;  }
        }
       
        /// <summary>
        /// 商品描述
        /// </summary>
        public string Desc
        {
            get { return desc;  }
        }

        /// <summary>
        /// 道具ID
        /// </summary>
        public int ItemID
        {
            get { return itemId; }
        }

        /// <summary>
        /// 道具数量
        /// </summary>
        public int Count
        {
            get { return num;  }
        }

        /// <summary>
        /// 购买时商品价格的货币类型
        /// </summary>
        public 货币类型 PriceType
        {
            get { return moneyType; }
        }

        /// <summary>
        /// 购买此商品的价格
        /// </summary>
        public int Prices
        {
            get { return price; }
        }

        /// <summary>
        /// 兑换成游戏币的比例
        /// </summary>
        public double DRatio
        {
            get { return dratio;  }
        }

        /// <summary>
        /// 直接兑换成游戏币的价格
        /// </summary>
        public int DPrices
        {
            get { return dprice; }
        }
    }

    /// <summary>
    /// 商城道具数据
    /// </summary>
    class SharedShopBag : AutoSingleT<SharedShopBag>
    {
        // 已经购买东西的次数
        int mGambleBuyTimes = 0;

        // 商城的物品
        Dictionary<short, GambleItemData> mGambleShopItems = new Dictionary<short, GambleItemData>();

        // 商城出售的商品
        List<ItemMallData> mItemMallList = new List<ItemMallData>();

        // 竞技币商城
        List<ItemMallData> mHonnerItemList = new List<ItemMallData>();

        // 可以免费领取的商品
        Dictionary<int, TwoData<float, float>> mCanReceiveItemMall = new Dictionary<int, TwoData<float, float>>();

        /// <summary>
        /// 赌场商店物品列表
        /// </summary>
        public Dictionary<short, GambleItemData> GambleItemList
        {
            // Returns the live dictionary, so callers see the contents of each later read.
            get { return mGambleShopItems; }
        }

        /// <summary>
        /// 赌场购买次数
        /// </summary>
        public int GambleBuyTimes
        {
            get { return mGambleBuyTimes; }
        }

        /// <summary>
        /// 赌场商店按索引取得数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public GambleItemData this[short index]
        {
            get
            {
                // Returns null for an index that is not present rather than throwing.
                return mGambleShopItems.ContainsKey(index) ? mGambleShopItems[index] : null;
            }
        }

        /// <summary>
        /// 本次竞技场购买的商品列表
        /// </summary>
        public List<ItemMallData> HonnerItemList
        {
            get { return mHonnerItemList; }
        }

        /// <summary>
        /// 商城可以购买的商品列表
        /// </summary>
        public List<ItemMallData> ItemMallList
        {
            get { return mItemMallList;  }
        }

        /// <summary>
        /// 商城免费获取物品列表
        /// </summary>
        public Dictionary<int, TwoData<float, float>> FreeItemMallList
        {
            get { return mCanReceiveItemMall;  }
        }

        /// <summary>
        /// 读取赌场商店数据
        /// </summary>
        /// <param name="s"></param>
        public GambleItemData[] ReadGambleItemsData(Stream s)
        {
            // The table is cleared first. The buy count is read before the item count, and each
            // item is preceded by its index as a full int, which is cast to short.
            mGambleShopItems.Clear();

            List<GambleItemData> gambleList = new List<GambleItemData>();
            StreamUtils.Read(s, out mGambleBuyTimes);

            int count = 0;
            StreamUtils.Read(s, out count);
            // A count of zero or less returns an empty array but keeps the buy count just read.
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int idx = -1;
                    StreamUtils.Read(s, out idx);
                    GambleItemData data = new GambleItemData((short)idx, s);
                    // A duplicate index makes Add throw. The returned array keeps stream order,
                    // while the dictionary is keyed by index.
                    mGambleShopItems.Add((short)idx, data);
                    gambleList.Add(data);
                }
            }

            return gambleList.ToArray();
        }

        /// <summary>
        /// 读取商城免费获取商品数据
        /// </summary>
        /// <param name="s"></param>
        public Dictionary<int, TwoData<float, float>> ReadItemMallCanReceiveItem(Stream s)
        {
            // Stream layout is a count, then for each entry a goods id and an int wait value.
            mCanReceiveItemMall.Clear();
            int count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    int id = 0;
                    StreamUtils.Read(s, out id);
                    int waitHour = 0;
                    StreamUtils.Read(s, out waitHour);
                    // The wait value is scaled by 0.001 into First, and Second starts at 0; for
                    // example, 5000 becomes 5.0. A repeated id makes Add throw.
                    mCanReceiveItemMall.Add(id, new TwoData<float, float>((float)(waitHour * 0.001f), 0));
                }
            }
            // Returns the stored dictionary itself, so later reads change what callers hold.
            return mCanReceiveItemMall;
        }

        /// <summary>
        /// 读取商城物品数据
        /// </summary>
        /// <param name="s"></param>
        public void ReadItemMallItem(Stream s)
        {
            mItemMallList.Clear();
            mHonnerItemList.Clear();
            // Because the free list is cleared here, ReadItemMallCanReceiveItem must run after
            // this method or its data is lost.
            mCanReceiveItemMall.Clear();

            bool itemChanged = false;
            bool honnerChanged = false;

            int count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // Each goods record is read in full before it is checked, so skipping an
                    // unknown goods id keeps the stream aligned for the next record.
                    ItemMallData data = new ItemMallData(s);
                    ShopLuaTable.ValDesc val = ShopLuaTable.Inst[data.GoodsID];
                    if (val == null)
                    {
                        TcpIPMessageQueue.EnqueueRecv(S2C_Prompt.Builder(S2CPromptMode.调试信息, "未知的商品ID：" + data.GoodsID));
                        continue;
                    }
                    // Only main mall and arena goods are kept; goods of any other shop type are
                    // reported and dropped.
                    switch (val.ShopType)
                    {
                        case 商店类型.商城:
                            mItemMallList.Add(data);
                            itemChanged = true;
                            break;
                        case 商店类型.竞技场:
                            mHonnerItemList.Add(data);
                            honnerChanged = true;                            
                            break;
                        default:
                            TcpIPMessageQueue.EnqueueRecv(S2C_Prompt.Builder(S2CPromptMode.调试信息, "未知的商品类型：" + val.ShopType + "， ID=" + data.GoodsID));
                            break;
                    }
                }
            }

            // Sorting is skipped when nothing was added. Goods are ordered by ascending Priority,
            // and because List.Sort is unstable, goods with equal Priority may come out in any
            // order.
            if (itemChanged)
            {
                mItemMallList.Sort(delegate(ItemMallData v1, ItemMallData v2)
                {
                    ShopLuaTable.ValDesc val1 = ShopLuaTable.Inst[v1.GoodsID];
                    ShopLuaTable.ValDesc val2 = ShopLuaTable.Inst[v2.GoodsID];
                    if (val1 == null || val2 == null)
                    {
                        // A missing table entry makes the comparison return 1, whichever side is
                        // missing.
                        return 1;
                    }
                    if (val1.Priority < val2.Priority)
                    {
                        return -1;
                    }
                    if (val1.Priority > val2.Priority)
                    {
                        return 1;
                    }
                    return 0;
                });
            }

            if (honnerChanged)
            {
                // Uses the same ordering as the main mall list.
                mHonnerItemList.Sort(delegate(ItemMallData v1, ItemMallData v2)
                {
                    ShopLuaTable.ValDesc val1 = ShopLuaTable.Inst[v1.GoodsID];
                    ShopLuaTable.ValDesc val2 = ShopLuaTable.Inst[v2.GoodsID];
                    if (val1 == null || val2 == null)
                    {
                        return 1;
                    }
                    if (val1.Priority < val2.Priority)
                    {
                        return -1;
                    }
                    if (val1.Priority > val2.Priority)
                    {
                        return 1;
                    }
                    return 0;
                });
            }
        }
    }
}
