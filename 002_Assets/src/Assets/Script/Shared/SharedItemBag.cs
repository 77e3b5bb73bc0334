/*
 * Client copy of the player's bag, store and equipped items, rebuilt from server messages. The bag
 * and store are dictionaries keyed by slot index, while equipped items are keyed by equipment
 * part. Each bag slot index is also listed in a category grid, split into a main list and a list
 * of newly gained items. A viewed list marks new items the player has already seen. ReadBagData
 * does full refreshes, ReadSingleItem and DeleteItem apply single changes, and OnResetNewItem
 * moves viewed new items back into the main lists, with BagItemShowComparer re-sorting the
 * affected lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView.Intro;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;
using 物品父类型 = Assets.Script.LuaSupport.LuaDataTable.咒文物品类型;

namespace Assets.Script.Shared
{
    class SharedItemBag : AutoSingleT<SharedItemBag>
    {
        #region 成员

        /// <summary>
        /// Bag capacity, taken from the short field of a bag-type ReadBagData message.
        /// </summary>
        private short mBagMaxSize = 0;
        private Dictionary<short, ItemBaseData> mBagItems = new Dictionary<short, ItemBaseData>();
        private Dictionary<short, ItemBaseData> mStoreBagItems = new Dictionary<short, ItemBaseData>();
        /// <summary>
        /// Keyed by the item's EquipType cast to byte, so each part holds at most one item.
        /// </summary>
        private Dictionary<byte, EquipItemData> mEquipBagItems = new Dictionary<byte, EquipItemData>();

        /// <summary>
        /// Main grid lists of bag slot indexes for each display category. They are filled by
        /// ReadSingleItemData and kept sorted with BagItemShowComparer.
        /// </summary>
        private List<short> mBagEquipItemGrids = new List<short>();
        private List<short> mBagGemItemGrids = new List<short>();
        private List<short> mBagScrollItemGrids = new List<short>();
        private List<short> mBagConsumeItemGrids = new List<short>();//包含恢复和礼包
        private List<short> mBagMatAndTaskItemGrids = new List<short>();//包含材料／前后缀／任务

        /// <summary>
        /// Slot indexes of items received in single-item updates flagged as new; ReadSingleItemData
        /// moves them here out of the matching main list.
        /// </summary>
        private List<short> mNewBagEquipItemGrids = new List<short>();
        private List<short> mNewBagGemItemGrids = new List<short>();
        private List<short> mNewBagScrollItemGrids = new List<short>();
        private List<short> mNewBagConsumeItemGrids = new List<short>();//包含恢复和礼包
        private List<short> mNewBagMatAndTaskItemGrids = new List<short>();//包含材料／前后缀／任务
        /// <summary>
        /// New-item slots the player has viewed. OnResetNewItem moves these back into the main
        /// lists, and list reads leave them where they are.
        /// </summary>
        private List<short> mViewedNewItemGrids = new List<short>();

        /// <summary>
        /// Maps an item id to its cooldown end time, in Time.realtimeSinceStartup seconds.
        /// </summary>
        private Dictionary<int, float> mItemCDs = new Dictionary<int, float>();

        /// <summary>
        /// Items with these ids always make CanUsed return false.
        /// </summary>
        public static List<int> CanUseMedicineIDs = new List<int>() { 10001, 10002, 10003 };

        #endregion

        #region 属性，函数

        /// <summary>
        /// BagItemCount counts occupied bag slots, not the total of stack sizes.
        /// </summary>
        public short BagMaxSize { get { return mBagMaxSize; } }
        public short BagItemCount { get { return (short)mBagItems.Count; } }

        /// <summary>
        /// Static and shared by every caller: the categories that have received a new item since
        /// their last ResetNewItem.
        /// </summary>
        private static List<背包筛选类型> mGottaNewItemFilters = new List<背包筛选类型>();
        /// <summary>
        /// Set when equipment arrives through AddNewItem; ResetNewItem does not clear it.
        /// </summary>
        public static bool GottaNewEquip = false;

        /// <summary>
        /// Marks a category as having new items; marking it again has no further effect.
        /// </summary>
        public static void AddNewItem(背包筛选类型 t)
        {
            if (!mGottaNewItemFilters.Contains(t))
                mGottaNewItemFilters.Add(t);
            if (t == 背包筛选类型.装备)
                GottaNewEquip = true;
        }
        public static bool CheckNewItem(背包筛选类型 t)
        {
            if (mGottaNewItemFilters.Contains(t))
                return true;
            return false;
        }
        public static void ResetNewItem(背包筛选类型 t)
        {
            if (mGottaNewItemFilters.Contains(t))
                mGottaNewItemFilters.Remove(t);
        }
        /// <summary>
        /// Returns the live main grid list for a category, or null for max and any unlisted value.
        /// </summary>
        public List<short> this[背包筛选类型 t]
        {
            get
            {
                switch (t)
                {
                    case 背包筛选类型.装备:
                        return mBagEquipItemGrids;
                    case 背包筛选类型.宝石:
                        return mBagGemItemGrids;
                    case 背包筛选类型.咒文:
                        return mBagScrollItemGrids;
                    case 背包筛选类型.消耗品:
                        return mBagConsumeItemGrids;
                    case 背包筛选类型.材料和任务:
                        return mBagMatAndTaskItemGrids;

                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Bag slot lookup that returns null for an empty or unknown slot. Only mBagItems is
        /// searched, not the store.
        /// </summary>
        public ItemBaseData this[short index]
        {
            get
            {
                if (!mBagItems.ContainsKey(index))
                    return null;

                return mBagItems[index];
            }
        }
        /// <summary>
        /// Returns the position of data's slot in the category view formed by new items followed by
        /// main items. Returns -1 when data is null or its slot is in neither list.
        /// </summary>
        public int GetShowIndex(ItemBaseData data)
        {
            if (data == null)
                return -1;

            List<short> newItems = null;
            List<short> oldItems = null;
            List<short> items = new List<short>();
            背包筛选类型 t = 背包筛选类型.max;

            switch (data.ItemType)
            {
                case 物品类型.恢复:
                case 物品类型.礼包:
                    newItems = mNewBagConsumeItemGrids;
                    oldItems = mBagConsumeItemGrids;
                    t = 背包筛选类型.消耗品;
                    break;
                case 物品类型.咒文:
                    newItems = mNewBagScrollItemGrids;
                    oldItems = mBagScrollItemGrids;
                    t = 背包筛选类型.咒文;
                    break;
                case 物品类型.宝石:
                    newItems = mNewBagGemItemGrids;
                    oldItems = mBagGemItemGrids;
                    t = 背包筛选类型.宝石;
                    break;
                case 物品类型.材料:
                case 物品类型.前后缀:
                case 物品类型.任务:
                case 物品类型.垃圾:
                    newItems = mNewBagMatAndTaskItemGrids;
                    oldItems = mBagMatAndTaskItemGrids;
                    t = 背包筛选类型.材料和任务;
                    break;
                case 物品类型.装备:
                    newItems = mNewBagEquipItemGrids;
                    oldItems = mBagEquipItemGrids;
                    t = 背包筛选类型.装备;
                    break;
            }

            if (newItems != null)
                items.AddRange(newItems.ToArray());
            if (oldItems != null)
                items.AddRange(oldItems.ToArray());

            // Each list is already sorted on its own, so the combined list is re-sorted only when
            // both have entries; the comparer then mixes new items in rather than keeping them in
            // front. Example: new [7] and main [2,5] are sorted together, and if the comparer
            // yields 2,7,5 the result for slot 7 is 1.
            if (newItems.Count > 0 && oldItems.Count > 0)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                switch (t)
                {
                    case 背包筛选类型.装备:
                        comparer.filterType = 背包筛选类型.装备;
                        break;
                    case 背包筛选类型.消耗品:
                        comparer.filterType = 背包筛选类型.消耗品;
                        break;
                    case 背包筛选类型.宝石:
                        comparer.filterType = 背包筛选类型.宝石;
                        break;
                    case 背包筛选类型.咒文:
                        comparer.filterType = 背包筛选类型.咒文;
                        break;
                    case 背包筛选类型.材料和任务:
                        comparer.filterType = 背包筛选类型.材料和任务;
                        break;
                }
                items.Sort(comparer);
            }

            if (items.Contains(data.index))
                return items.IndexOf(data.index);
            return -1;
        }

        /// <summary>
        /// Equipped item on a part, or null if the part is empty.
        /// </summary>
        public EquipItemData this[装备物品类型 part]
        {
            get
            {
                if (!mEquipBagItems.ContainsKey((byte)part))
                    return null;

                return mEquipBagItems[(byte)part];
            }
        }
        /// <summary>
        /// Copies the equipped items into a new array in dictionary enumeration order; changing the
        /// array does not change the equip slots.
        /// </summary>
        public EquipItemData[] EquipItems
        {
            get
            {
                List<EquipItemData> datas = new List<EquipItemData>();
                foreach (EquipItemData data in mEquipBagItems.Values)
                {
                    datas.Add(data);
                }
                return datas.ToArray();
            }
        }
        /// <summary>
        /// Slot index of the item on that part, or -1 when nothing is equipped there.
        /// </summary>
        public int GetEquipIndex(装备物品类型 part)
        {
            if (!mEquipBagItems.ContainsKey((byte)part))
                return -1;
            return mEquipBagItems[(byte)part].index;
        }
        /// <summary>
        /// All bag stacks with this id, or null rather than an empty array when there are none; the
        /// store is not searched.
        /// </summary>
        public ItemBaseData[] FindItems(int id)
        {
            List<ItemBaseData> ret = new List<ItemBaseData>();
            foreach (ItemBaseData item in mBagItems.Values)
            {
                if (item.id == id)
                    ret.Add(item);
            }
            if (ret.Count > 0)
                return ret.ToArray();

            return null;
        }
        /// <summary>
        /// Same search, but also sums stack sizes into count, which is reset first. For example,
        /// stacks of 5 and 3 give a count of 8.
        /// </summary>
        public ItemBaseData[] FindItems(int id, ref int count)
        {
            count = 0;
            List<ItemBaseData> ret = new List<ItemBaseData>();
            foreach (ItemBaseData item in mBagItems.Values)
            {
                if (item.id == id)
                {
                    ret.Add(item);
                    count += item.count;
                }
            }
            if (ret.Count > 0)
                return ret.ToArray();

            return null;
        }
        /// <summary>
        /// Matches by reference, not by Equals, across bag and equipped items; an equal copy or a
        /// store item returns false.
        /// </summary>
        public bool IsMyItem(ItemBaseData item)
        {
            if (item == null)
                return false;

            foreach (ItemBaseData itemData in mBagItems.Values)
            {
                if (itemData == item)
                    return true;
            }

            foreach (ItemBaseData itemData in mEquipBagItems.Values)
            {
                if (itemData == item)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Lists bag stacks of this id with a positive count, pairing each item with its count as a
        /// byte. count is added to, not reset, so callers start it at zero. When bind is true,
        /// bound stacks come first and are ordered smallest first; unbound stacks compare equal, so
        /// their relative order is unspecified.
        /// </summary>
        public List<TwoData<ItemBaseData, byte>> FindGroupItems(int id, bool bind, ref int count)//按照绑定／未绑定排序
        {
            List<TwoData<ItemBaseData, byte>> ret = new List<TwoData<ItemBaseData, byte>>();
            foreach (ItemBaseData item in mBagItems.Values)
            {
                if (item.id == id && item.count > 0)
                {
                    ret.Add(new TwoData<ItemBaseData, byte>(item, (byte)item.count));
                    count += item.count;
                }
            }

            if (bind)
            {
                ret.Sort((item1, item2) =>
                {
                    if (item1.First.binded && item2.First.binded)
                    {
                        if (item1.Second < item2.Second)
                            return -1;
                        else if (item1.Second > item2.Second)
                            return 1;
                    }
                    else
                    {
                        if (item1.First.binded)
                            return -1;
                        else if (item2.First.binded)
                            return 1;
                    }
                    return 0;
                });
            }
            return ret;
        }
        /// <summary>
        /// Searches only BagType.bag; other bag types return null. Slots listed in idxs are
        /// skipped. count is reset and ends as the number of items returned.
        /// </summary>
        public EquipItemData[] FindEquips(BagType bt, int id, int lv, ref int count, bool sameLv, params int[] idxs)
        {
            count = 0;
            List<int> exceptIdxs = new List<int>();
            exceptIdxs.AddRange(idxs);

            List<EquipItemData> ret = new List<EquipItemData>();
            switch (bt)
            {
                case BagType.bag:
                    foreach (ItemBaseData item in mBagItems.Values)
                    {
                        if (exceptIdxs.Contains(item.index))
                            continue;
                        if (item.id == id && item.ItemType == 物品类型.装备)
                        {
                            EquipItemData eItem = item as EquipItemData;
                            // With sameLv false and lv 0 or less, any level matches; otherwise Lv
                            // must equal lv. For example, sameLv false with lv 40 keeps only level
                            // 40, and sameLv true with lv 0 keeps only level 0.
                            if ((sameLv == false && lv <= 0) || (eItem.Lv == lv))
                            {
                                ret.Add(eItem);
                                count++;
                            }
                        }
                    }
                    break;
            }

            if (ret.Count > 0)
                return ret.ToArray();

            return null;
        }
        #endregion

        //服务器到客户端
        #region 物品数据序列化／反序列化
        public static ItemBaseData[] ReadItemsData(Stream s)
        {

            // Decodes a counted item list into an array of that length. Each record is a slot
            // index, id, count, bind type byte and bound byte; for equipment, the EquipItemData
            // constructor then reads the extra fields. Returns null when the count is 0 or less.
            ItemBaseData[] items = null;

            short count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                items = new ItemBaseData[count];

                ItemBaseData tItem = null;

                for (int i = 0; i < count; i++)
                {
                    short index = -1;
                    short cnt = 0;
                    int id = -1;

                    StreamUtils.Read(s, out index);
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out cnt);

                    byte bindType = 0;
                    byte binded = 0;
                    StreamUtils.Read(s, out bindType);
                    StreamUtils.Read(s, out binded);

                    ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
                    tItem = null;
                    if (vd == null)
                        continue;
                    switch (vd.ItemType)
                    {
                        case 物品类型.恢复:
                            tItem = new RestoreItemData();
                            break;
                        case 物品类型.材料:
                            tItem = new MaterialItemData();
                            break;
                        case 物品类型.礼包:
                            tItem = new GiftsItemData();
                            break;
                        case 物品类型.咒文:
                            tItem = new ScrollItemData();
                            break;
                        case 物品类型.宝石:
                            tItem = new GemItemData();
                            break;
                        case 物品类型.前后缀:
                            tItem = new PrefixItemData();
                            break;
                        case 物品类型.装备:
                            tItem = new EquipItemData(s);
                            break;
                        case 物品类型.任务:
                            tItem = new TaskItemData();
                            break;
                        case 物品类型.垃圾:
                            tItem = new TrashItemData();
                            break;
                    }

                    // A record with no table row or an unhandled type still advances the loop, so
                    // the array keeps a null at position i.
                    if (tItem == null)
                        continue;
                    tItem.id = id;
                    tItem.index = index;
                    tItem.count = cnt;
                    // Only bind bytes 0 and 1 are mapped; any other value leaves the default max.
                    if (bindType == 0)
                        tItem.bindType = 绑定类型.拾取绑定;
                    else if (bindType == 1)
                        tItem.bindType = 绑定类型.装备或使用绑定;

                    tItem.binded = binded == 1;
                    items[i] = tItem;
                }
            }
            return items;
        }
        /// <summary>
        /// Works like ReadItemsData but keeps only equipment, and also returns it in datas keyed by
        /// EquipType. When a later record is for the same part, it replaces the earlier one in
        /// datas while both stay in the array.
        /// </summary>
        public static EquipItemData[] ReadEquipPackDatas(Stream s, out Dictionary<byte, EquipItemData> datas)
        {
            EquipItemData[] items = null;
            datas = new Dictionary<byte, EquipItemData>();

            short count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                items = new EquipItemData[count];

                for (int i = 0; i < count; i++)
                {
                    short index = -1;
                    short cnt = 0;
                    int id = -1;

                    StreamUtils.Read(s, out index);
                    StreamUtils.Read(s, out id);
                    StreamUtils.Read(s, out cnt);

                    byte bindType = 0;
                    byte binded = 0;
                    StreamUtils.Read(s, out bindType);
                    StreamUtils.Read(s, out binded);

                    ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
                    // A skipped record leaves a null in the array and adds nothing to datas.
                    if (vd == null || vd.ItemType != 物品类型.装备)
                        continue;

                    EquipItemData tItem = new EquipItemData(s);
                    tItem.id = id;
                    tItem.index = index;
                    tItem.count = cnt;
                    if (bindType == 0)
                        tItem.bindType = 绑定类型.拾取绑定;
                    else if (bindType == 1)
                        tItem.bindType = 绑定类型.装备或使用绑定;

                    tItem.binded = binded == 1;
                    if (datas.ContainsKey((byte)vd.EquipType))
                        datas.Remove((byte)vd.EquipType);
                    datas.Add((byte)vd.EquipType, tItem);
                    items[i] = tItem;
                }
            }
            return items;
        }

        /// <summary>
        /// Reads a counted list into datas through ReadSingleItemData with isList true, so every
        /// slot goes into its main grid and none is marked new. It then sorts each grid that was
        /// passed. With no grids, as for the store, only datas is filled.
        /// </summary>
        public static Dictionary<short, ItemUpdateType> ReadItemsData(Stream s, Dictionary<short, ItemBaseData> datas, List<short> consumeItemGrids = null, List<short> matAndTaskItemGrids = null, List<short> gemItemGrids = null, List<short> scrollItemGrids = null, List<short> equipItemGrids = null)
        {
            Dictionary<short, ItemUpdateType> updateItems = new Dictionary<short, ItemUpdateType>();

            short count = 0;
            StreamUtils.Read(s, out count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    ReadSingleItemData(s, true, datas, consumeItemGrids, matAndTaskItemGrids, gemItemGrids,
                        scrollItemGrids, equipItemGrids, null, null, null, null, null, null);
                }
            }


            // Sorting after the whole list is read sorts each grid once rather than once per
            // record. One comparer is reused by switching filterType between sorts.
            BagItemShowComparer comparer = new BagItemShowComparer();
            comparer.filterType = 背包筛选类型.装备;
            if (equipItemGrids != null)
                equipItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.消耗品;
            if (consumeItemGrids != null)
                consumeItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.宝石;
            if (gemItemGrids != null)
                gemItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.咒文;
            if (scrollItemGrids != null)
                scrollItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.材料和任务;
            if (matAndTaskItemGrids != null)
                matAndTaskItemGrids.Sort(comparer);

            return updateItems;
        }
        #endregion

        //客户端逻辑
        #region 接收服务器消息
        public Dictionary<short, ItemUpdateType> ReadBagData(Stream buffer)
        {
            // Full refresh of one container. The message starts with a bag type byte and a short,
            // and for the bag the short becomes the capacity. The bag case clears every grid,
            // including the new and viewed lists, so new-item marks do not survive a refresh.
            Dictionary<short, ItemUpdateType> updateItems = null;
            byte bt = 0;
            short coun = 0;
            StreamUtils.Read(buffer, out bt);
            StreamUtils.Read(buffer, out coun);
            switch ((BagType)bt)
            {
                case BagType.bag:
                    mBagMaxSize = coun;
                    mBagItems.Clear();

                    mBagEquipItemGrids.Clear();
                    mBagGemItemGrids.Clear();
                    mBagScrollItemGrids.Clear();
                    mBagConsumeItemGrids.Clear();
                    mBagMatAndTaskItemGrids.Clear();

                    mNewBagEquipItemGrids.Clear();
                    mNewBagGemItemGrids.Clear();
                    mNewBagScrollItemGrids.Clear();
                    mNewBagConsumeItemGrids.Clear();
                    mNewBagMatAndTaskItemGrids.Clear();

                    mViewedNewItemGrids.Clear();

                    updateItems = ReadItemsData(buffer, mBagItems, mBagConsumeItemGrids, mBagMatAndTaskItemGrids, mBagGemItemGrids,
                        mBagScrollItemGrids, mBagEquipItemGrids);
                    break;
                case BagType.store:
                    mStoreBagItems.Clear();
                    updateItems = ReadItemsData(buffer, mStoreBagItems);
                    break;
                case BagType.equip:
                    // Replaces mEquipBagItems with a new dictionary, then re-adds its entries in
                    // ascending part-key order.
                    ReadEquipPackDatas(buffer, out mEquipBagItems);

                    List<KeyValuePair<byte, EquipItemData>> sortList = new List<KeyValuePair<byte, EquipItemData>>(mEquipBagItems);
                    sortList.Sort((v1, v2) =>
                    {
                        if (v1.Key < v2.Key)
                            return -1;
                        if (v2.Key < v1.Key)
                            return 1;
                        return 0;
                    });

                    mEquipBagItems.Clear();
                    for (int i = 0; i < sortList.Count; i++)
                    {
                        mEquipBagItems.Add(sortList[i].Key, sortList[i].Value);
                    }

                    break;
            }

            return updateItems;
        }

        /// <summary>
        /// Applies one item update. A new-item byte of 0 is treated as a list update (isList true);
        /// any other value marks the item as new. All ten grid lists are re-sorted afterwards,
        /// whichever bag was updated.
        /// </summary>
        public ItemBaseData ReadSingleItem(Stream s)
        {
            ItemBaseData retItem = null;

            byte bag = 0;
            StreamUtils.Read(s, out bag);
            byte newItem = 0;
            StreamUtils.Read(s, out newItem);
            switch ((BagType)bag)
            {
                case BagType.bag:
                    retItem = ReadSingleItemData(s, (newItem == 0), mBagItems, mBagConsumeItemGrids, mBagMatAndTaskItemGrids, mBagGemItemGrids,
                        mBagScrollItemGrids, mBagEquipItemGrids, mNewBagConsumeItemGrids, mNewBagMatAndTaskItemGrids, mNewBagGemItemGrids, mNewBagScrollItemGrids, mNewBagEquipItemGrids, mViewedNewItemGrids);
                    break;
                case BagType.store:
                    retItem = ReadSingleItemData(s, newItem == 0, mStoreBagItems);
                    break;
                case BagType.equip:
                    retItem = ReadSingleEquipData(s, mEquipBagItems);
                    break;
            }

            BagItemShowComparer comparer = new BagItemShowComparer();
            comparer.filterType = 背包筛选类型.装备;
            mBagEquipItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.消耗品;
            mBagConsumeItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.宝石;
            mBagGemItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.咒文;
            mBagScrollItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.材料和任务;
            mBagMatAndTaskItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.装备;
            mNewBagEquipItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.消耗品;
            mNewBagConsumeItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.宝石;
            mNewBagGemItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.咒文;
            mNewBagScrollItemGrids.Sort(comparer);
            comparer.filterType = 背包筛选类型.材料和任务;
            mNewBagMatAndTaskItemGrids.Sort(comparer);

            return retItem;
        }
        /// <summary>
        /// Decodes one item record, files its slot in the category grids, stores it in datas and
        /// returns it; returns null when the id has no table row. datas is required. With isList
        /// true, the slot is put in the main list and taken out of the new list, unless it is in
        /// viewedNewItemGrids, in which case it stays where it is. With isList false, the category
        /// flag is raised and the slot moves from the main list into the new list.
        /// </summary>
        public static ItemBaseData ReadSingleItemData(Stream s, bool isList, Dictionary<short, ItemBaseData> datas = null, List<short> consumeItemGrids = null, List<short> matAndTaskItemGrids = null, List<short> gemItemGrids = null,
            List<short> scrollItemGrids = null, List<short> equipItemGrids = null, List<short> newConsumeItemGrids = null, List<short> newMatAndTaskItemGrids = null, List<short> newGemItemGrids = null,
            List<short> newScrollItemGrids = null, List<short> newEquipItemGrids = null, List<short> viewedNewItemGrids = null)
        {
            ItemBaseData retData = null;

            short index = -1;
            short cnt = 0;
            int id = -1;

            // Common record prefix, in the same order that ItemBaseData.Write writes it.
            StreamUtils.Read(s, out index);
            StreamUtils.Read(s, out id);
            StreamUtils.Read(s, out cnt);

            byte bindType = 0;
            byte binded = 0;
            StreamUtils.Read(s, out bindType);
            StreamUtils.Read(s, out binded);

            ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
            if (vd == null)
                return null;

            switch (vd.ItemType)
            {
                case 物品类型.恢复:
                    retData = new RestoreItemData();
                    if (isList)
                    {
                        // Skipping viewed slots keeps a viewed new item in its new list until
                        // OnResetNewItem moves it.
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newConsumeItemGrids != null)
                            {
                                if (newConsumeItemGrids.Contains(index))
                                    newConsumeItemGrids.Remove(index);
                            }

                            if (consumeItemGrids != null)
                            {
                                if (!consumeItemGrids.Contains(index))
                                    consumeItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        // Moves the slot out of the main list and into the new list. Every other
                        // type repeats these steps with its own pair of lists.
                        AddNewItem(背包筛选类型.消耗品);

                        if (consumeItemGrids != null)
                        {
                            if (consumeItemGrids.Contains(index))
                                consumeItemGrids.Remove(index);
                        }

                        if (newConsumeItemGrids != null)
                        {
                            if (!newConsumeItemGrids.Contains(index))
                                newConsumeItemGrids.Add(index);
                        }
                    }
                    break;
                case 物品类型.材料:
                    retData = new MaterialItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newMatAndTaskItemGrids != null)
                            {
                                if (newMatAndTaskItemGrids.Contains(index))
                                    newMatAndTaskItemGrids.Remove(index);
                            }

                            if (matAndTaskItemGrids != null)
                            {
                                if (!matAndTaskItemGrids.Contains(index))
                                    matAndTaskItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.材料和任务);
                        if (matAndTaskItemGrids != null)
                        {
                            if (matAndTaskItemGrids.Contains(index))
                                matAndTaskItemGrids.Remove(index);
                        }

                        if (newMatAndTaskItemGrids != null)
                        {
                            if (!newMatAndTaskItemGrids.Contains(index))
                                newMatAndTaskItemGrids.Add(index);
                        }
                    }
                    break;
                case 物品类型.礼包:
                    retData = new GiftsItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newConsumeItemGrids != null)
                            {
                                if (newConsumeItemGrids.Contains(index))
                                    newConsumeItemGrids.Remove(index);
                            }

                            if (consumeItemGrids != null)
                            {
                                if (!consumeItemGrids.Contains(index))
                                    consumeItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        // A new gift raises the 消耗品 flag only once the local player's level
                        // reaches its LimitLV, but its slot still moves to the new list.
                        if (LocalPlayer.Inst.Lvl >= vd.LimitLV)
                        {
                            AddNewItem(背包筛选类型.消耗品);
                        }

                        if (consumeItemGrids != null)
                        {
                            if (consumeItemGrids.Contains(index))
                                consumeItemGrids.Remove(index);
                        }

                        if (newConsumeItemGrids != null)
                        {
                            if (!newConsumeItemGrids.Contains(index))
                                newConsumeItemGrids.Add(index);
                        }
                    }
                    break;
                case 物品类型.咒文:
                    retData = new ScrollItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newScrollItemGrids != null)
                            {
                                if (newScrollItemGrids.Contains(index))
                                    newScrollItemGrids.Remove(index);
                            }

                            if (scrollItemGrids != null)
                            {
                                if (!scrollItemGrids.Contains(index))
                                    scrollItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        // For Base scrolls, the flag is raised only when the total held after this
                        // update reaches the exchange requirement. Example: this slot held 4 and
                        // another held 3, so FindItems gives 7. Removing the old 4 and adding the
                        // new cnt of 6 gives 9, which meets a needCount of 8.
                        if (vd.PaterType == 物品父类型.Base)
                        {
                            int itemCount = 0;
                            int needCount = ItemLuaTable.ExchangeNeedCount(id, ref itemCount);
                            int count = 0;
                            Inst.FindItems(id, ref count);
                            // The correction is made only when updating the bag itself, because
                            // FindItems counts bag stacks only.
                            if (datas == Inst.mBagItems)
                            {
                                ItemBaseData oldItem = Inst[index];
                                if (oldItem != null && oldItem.id == id)
                                    count -= oldItem.count;
                                count += cnt;
                            }
                            if (count >= needCount)
                                AddNewItem(背包筛选类型.咒文);
                        }
                        else
                        {
                            AddNewItem(背包筛选类型.咒文);
                        }

                        if (scrollItemGrids != null)
                        {
                            if (scrollItemGrids.Contains(index))
                                scrollItemGrids.Remove(index);
                        }

                        if (newScrollItemGrids != null)
                        {
                            if (!newScrollItemGrids.Contains(index))
                                newScrollItemGrids.Add(index);
                        }
                    }
                    break;
                case 物品类型.宝石:
                    retData = new GemItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newGemItemGrids != null)
                            {
                                if (newGemItemGrids.Contains(index))
                                    newGemItemGrids.Remove(index);
                            }

                            if (gemItemGrids != null)
                            {
                                if (!gemItemGrids.Contains(index))
                                    gemItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.宝石);
                        if (gemItemGrids != null)
                        {
                            if (gemItemGrids.Contains(index))
                                gemItemGrids.Remove(index);
                        }

                        if (newGemItemGrids != null)
                        {
                            if (!newGemItemGrids.Contains(index))
                                newGemItemGrids.Add(index);
                        }
                    }
                    break;

                case 物品类型.前后缀:
                    retData = new PrefixItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newMatAndTaskItemGrids != null)
                            {
                                if (newMatAndTaskItemGrids.Contains(index))
                                    newMatAndTaskItemGrids.Remove(index);
                            }

                            if (matAndTaskItemGrids != null)
                            {
                                if (!matAndTaskItemGrids.Contains(index))
                                    matAndTaskItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.材料和任务);
                        if (matAndTaskItemGrids != null)
                        {
                            if (matAndTaskItemGrids.Contains(index))
                                matAndTaskItemGrids.Remove(index);
                        }

                        if (newMatAndTaskItemGrids != null)
                        {
                            if (!newMatAndTaskItemGrids.Contains(index))
                                newMatAndTaskItemGrids.Add(index);
                        }
                    }
                    break;

                case 物品类型.装备:
                    // The EquipItemData constructor reads the equipment's extra fields from the
                    // stream right after the common prefix.
                    retData = new EquipItemData(s);
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newEquipItemGrids != null)
                            {
                                if (newEquipItemGrids.Contains(index))
                                    newEquipItemGrids.Remove(index);
                            }

                            if (equipItemGrids != null)
                            {
                                if (!equipItemGrids.Contains(index))
                                    equipItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.装备);
                        if (equipItemGrids != null)
                        {
                            if (equipItemGrids.Contains(index))
                                equipItemGrids.Remove(index);
                        }

                        if (newEquipItemGrids != null)
                        {
                            if (!newEquipItemGrids.Contains(index))
                                newEquipItemGrids.Add(index);
                        }
                    }
                    break;

                case 物品类型.任务:
                    retData = new TaskItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newMatAndTaskItemGrids != null)
                            {
                                if (newMatAndTaskItemGrids.Contains(index))
                                    newMatAndTaskItemGrids.Remove(index);
                            }

                            if (matAndTaskItemGrids != null)
                            {
                                if (!matAndTaskItemGrids.Contains(index))
                                    matAndTaskItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.材料和任务);
                        if (matAndTaskItemGrids != null)
                        {
                            if (matAndTaskItemGrids.Contains(index))
                                matAndTaskItemGrids.Remove(index);
                        }

                        if (newMatAndTaskItemGrids != null)
                        {
                            if (!newMatAndTaskItemGrids.Contains(index))
                                newMatAndTaskItemGrids.Add(index);
                        }
                    }
                    break;
                case 物品类型.垃圾:
                    retData = new TrashItemData();
                    if (isList)
                    {
                        if (viewedNewItemGrids == null || (!viewedNewItemGrids.Contains(index)))
                        {
                            if (newMatAndTaskItemGrids != null)
                            {
                                if (newMatAndTaskItemGrids.Contains(index))
                                    newMatAndTaskItemGrids.Remove(index);
                            }

                            if (matAndTaskItemGrids != null)
                            {
                                if (!matAndTaskItemGrids.Contains(index))
                                    matAndTaskItemGrids.Add(index);
                            }
                        }
                    }
                    else
                    {
                        AddNewItem(背包筛选类型.材料和任务);
                        if (matAndTaskItemGrids != null)
                        {
                            if (matAndTaskItemGrids.Contains(index))
                                matAndTaskItemGrids.Remove(index);
                        }

                        if (newMatAndTaskItemGrids != null)
                        {
                            if (!newMatAndTaskItemGrids.Contains(index))
                                newMatAndTaskItemGrids.Add(index);
                        }
                    }
                    break;
            }
            retData.id = id;
            retData.index = index;
            retData.count = cnt;
            if (bindType == 0)
                retData.bindType = 绑定类型.拾取绑定;
            else if (bindType == 1)
                retData.bindType = 绑定类型.装备或使用绑定;

            retData.binded = binded == 1;
            // isNew follows the update kind: list reads give false.
            retData.isNew = !isList;
            int oldCnt = 0;
            // oldCnt keeps the previous stack size at this slot, or 0 for an empty slot, so the
            // gain text shows only the difference.
            if (datas.ContainsKey(index))
            {
                oldCnt = datas[index].count;
                datas[index] = retData;
            }
            else
                datas.Add(index, retData);

            // For new items whose row sets ResolveCanGetItemType, logs the gain and shows it for 2
            // seconds. For example, a stack going from 3 to 5 shows +2.
            if (!isList)
            {
                ItemLuaTable.ValDesc desc = ItemLuaTable.Inst[retData.id];
                if (desc != null && desc.ResolveCanGetItemType)
                {
                    Debug.Log("获得" + desc.Name + ":X" + (retData.count - oldCnt).ToString());
                    IntroTextManager.Inst.AddIntroTimer("[" + desc.QualityColorHTTPStr + "]" + desc.Name + "：[-][00ff00]+" +
                        (retData.count - oldCnt).ToString() + "[-]", 2f);
                }
            }

            return retData;
        }
        /// <summary>
        /// Decodes one equipped item and puts it on its part, replacing any item already there. A
        /// non-equipment id returns null after only the common fields are read.
        /// </summary>
        public static EquipItemData ReadSingleEquipData(Stream s, Dictionary<byte, EquipItemData> datas)
        {
            EquipItemData retData = null;

            short index = -1;
            short cnt = 0;
            int id = -1;

            StreamUtils.Read(s, out index);
            StreamUtils.Read(s, out id);
            StreamUtils.Read(s, out cnt);

            byte bindType = 0;
            byte binded = 0;
            StreamUtils.Read(s, out bindType);
            StreamUtils.Read(s, out binded);

            ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[id];
            if (vd == null || vd.ItemType != 物品类型.装备)
                return null;

            retData = new EquipItemData(s);
            retData.id = id;
            retData.index = index;
            retData.count = cnt;
            if (bindType == 0)
                retData.bindType = 绑定类型.拾取绑定;
            else if (bindType == 1)
                retData.bindType = 绑定类型.装备或使用绑定;

            retData.binded = binded == 1;

            if (datas.ContainsKey((byte)vd.EquipType))
                datas.Remove((byte)vd.EquipType);
            datas.Add((byte)vd.EquipType, retData);

            return retData;
        }
        /// <summary>
        /// Removes one slot. For the bag it is removed from the dictionary and from every main, new
        /// and viewed list. For the store it is removed from its dictionary. For equip, the short
        /// is cast to byte and used as the part key. Returns the bag type and index that were read.
        /// </summary>
        public TwoData<BagType, short> DeleteItem(Stream s)
        {
            byte bag = 0;
            StreamUtils.Read(s, out bag);
            short index = -1;
            StreamUtils.Read(s, out index);

            switch ((BagType)bag)
            {
                case BagType.bag:
                    if (mBagItems.ContainsKey(index))
                        mBagItems.Remove(index);
                    if (mBagEquipItemGrids.Contains(index))
                        mBagEquipItemGrids.Remove(index);
                    if (mBagGemItemGrids.Contains(index))
                        mBagGemItemGrids.Remove(index);
                    if (mBagScrollItemGrids.Contains(index))
                        mBagScrollItemGrids.Remove(index);
                    if (mBagConsumeItemGrids.Contains(index))
                        mBagConsumeItemGrids.Remove(index);
                    if (mBagMatAndTaskItemGrids.Contains(index))
                        mBagMatAndTaskItemGrids.Remove(index);

                    if (mNewBagEquipItemGrids.Contains(index))
                        mNewBagEquipItemGrids.Remove(index);
                    if (mNewBagGemItemGrids.Contains(index))
                        mNewBagGemItemGrids.Remove(index);
                    if (mNewBagScrollItemGrids.Contains(index))
                        mNewBagScrollItemGrids.Remove(index);
                    if (mNewBagConsumeItemGrids.Contains(index))
                        mNewBagConsumeItemGrids.Remove(index);
                    if (mNewBagMatAndTaskItemGrids.Contains(index))
                        mNewBagMatAndTaskItemGrids.Remove(index);

                    if (mViewedNewItemGrids.Contains(index))
                        mViewedNewItemGrids.Remove(index);
                    break;
                case BagType.store:
                    if (mStoreBagItems.ContainsKey(index))
                        mStoreBagItems.Remove(index);
                    break;
                case BagType.equip:
                    if (mEquipBagItems.ContainsKey((byte)index))
                        mEquipBagItems.Remove((byte)index);
                    break;
            }
            return new TwoData<BagType, short>((BagType)bag, index);
        }
        #endregion

        #region 本地逻辑

        /// <summary>
        /// Returns the live new-item list for a category, or null for any other value.
        /// </summary>
        public List<short> GetNewItem(背包筛选类型 t)
        {
            switch (t)
            {
                case 背包筛选类型.装备:
                    return mNewBagEquipItemGrids;
                case 背包筛选类型.宝石:
                    return mNewBagGemItemGrids;
                case 背包筛选类型.咒文:
                    return mNewBagScrollItemGrids;
                case 背包筛选类型.消耗品:
                    return mNewBagConsumeItemGrids;
                case 背包筛选类型.材料和任务:
                    return mNewBagMatAndTaskItemGrids;

                default:
                    return null;
            }
        }
        /// <summary>
        /// Only records the slot; the move back to the main list happens in OnResetNewItem.
        /// </summary>
        public void OnViewdNewItem(short index)
        {
            if (!mViewedNewItemGrids.Contains(index))
                mViewedNewItemGrids.Add(index);
        }
        /// <summary>
        /// Moves each viewed slot from the first new list that holds it into the matching main
        /// list. Only the main lists that received slots are re-sorted. mViewedNewItemGrids itself
        /// is left unchanged, so later list reads still treat those slots as viewed.
        /// </summary>
        public void OnResetNewItem()
        {
            bool newEquip = false;
            bool newGem = false;
            bool newScroll = false;
            bool newCons = false;
            bool newMat = false;
            for (int i = 0; i < mViewedNewItemGrids.Count; i++)
            {
                short index = mViewedNewItemGrids[i];
                if (mNewBagEquipItemGrids.Contains(index))
                {
                    mNewBagEquipItemGrids.Remove(index);
                    mBagEquipItemGrids.Add(index);
                    newEquip = true;
                }
                else if (mNewBagGemItemGrids.Contains(index))
                {
                    mNewBagGemItemGrids.Remove(index);
                    mBagGemItemGrids.Add(index);
                    newGem = true;
                }
                else if (mNewBagScrollItemGrids.Contains(index))
                {
                    mNewBagScrollItemGrids.Remove(index);
                    mBagScrollItemGrids.Add(index);
                    newScroll = true;
                }
                else if (mNewBagConsumeItemGrids.Contains(index))
                {
                    mNewBagConsumeItemGrids.Remove(index);
                    mBagConsumeItemGrids.Add(index);
                    newCons = true;
                }
                else if (mNewBagMatAndTaskItemGrids.Contains(index))
                {
                    mNewBagMatAndTaskItemGrids.Remove(index);
                    mBagMatAndTaskItemGrids.Add(index);
                    newMat = true;
                }
            }

            if (newEquip)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                comparer.filterType = 背包筛选类型.装备;
                mBagEquipItemGrids.Sort(comparer);
            }

            if (newGem)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                comparer.filterType = 背包筛选类型.宝石;
                mBagGemItemGrids.Sort(comparer);
            }

            if (newScroll)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                comparer.filterType = 背包筛选类型.咒文;
                mBagScrollItemGrids.Sort(comparer);
            }

            if (newCons)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                comparer.filterType = 背包筛选类型.消耗品;
                mBagConsumeItemGrids.Sort(comparer);
            }

            if (newMat)
            {
                BagItemShowComparer comparer = new BagItemShowComparer();
                comparer.filterType = 背包筛选类型.材料和任务;
                mBagMatAndTaskItemGrids.Sort(comparer);
            }
        }
        /// <summary>
        /// Empties the new and viewed lists without moving their slots into the main lists. Those
        /// slots then appear in no grid until a later read files them again.
        /// </summary>
        public void ClearNewItem()
        {
            mNewBagEquipItemGrids.Clear();
            mNewBagGemItemGrids.Clear();
            mNewBagScrollItemGrids.Clear();
            mNewBagConsumeItemGrids.Clear();
            mNewBagMatAndTaskItemGrids.Clear();
            mViewedNewItemGrids.Clear();
        }
        /// <summary>
        /// True for a bag equipment item whose row has IsEquip set, whose LimitLV the player has
        /// reached, and whose LimitJob is 所有 or the player's job.
        /// </summary>
        public bool CanEquip(short index)
        {
            ItemBaseData item = this[index];
            if (item != null)
            {
                ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[item.id];
                if (vd != null && vd.IsEquip && item.ItemType == 物品类型.装备 && vd.LimitLV <= LocalPlayer.Inst.Lvl)
                {
                    if (vd.LimitJob == 职业类型.所有 || vd.LimitJob == (职业类型)LocalPlayer.Inst.Job)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True whenever the part holds an item; no other check is made.
        /// </summary>
        public bool CanUnEquip(装备物品类型 et)
        {
            EquipItemData item = this[et];
            if (item != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Requires src to be the very object stored at src.index in the bag, so a stale or copied
        /// record returns false. The row must then allow use, the id must not be in
        /// CanUseMedicineIDs, and the player must meet LimitLV.
        /// </summary>
        public bool CanUsed(ItemBaseData src)
        {

            ItemBaseData item = this[src.index];
            if (item == src && item != null)
            {
                ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[item.id];
                if (vd != null)
                {
                    if (!vd.CanUsed)
                        return false;
                    if ((CanUseMedicineIDs.Contains(item.id)))
                        return false;
                    return LocalPlayer.Inst.Lvl >= vd.LimitLV;
                }
            }
            return false;
        }
        /// <summary>
        /// Same checks by slot index, without the identity check.
        /// </summary>
        public bool CanUsed(short index)
        {
            ItemBaseData item = this[index];
            if (item != null)
            {
                ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[item.id];
                if (vd != null)
                {
                    if (!vd.CanUsed)
                        return false;
                    if ((CanUseMedicineIDs.Contains(item.id)))
                        return false;
                    return LocalPlayer.Inst.Lvl >= vd.LimitLV;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the row's CanSelled; false for an empty slot or a missing row.
        /// </summary>
        public bool CanSelled(short index)
        {
            ItemBaseData item = this[index];
            if (item != null)
            {
                ItemLuaTable.ValDesc vd = ItemLuaTable.Inst[item.id];
                if (vd != null)
                {
                    return vd.CanSelled;
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces all cooldowns. Each pair is an item id and its remaining milliseconds, and the
        /// end time is now plus Second/1000 minus delay. For example, now 100 s, 3000 ms and delay
        /// 0.2 give 102.8. A null array just clears the cooldowns, and a repeated id makes
        /// Dictionary.Add throw.
        /// </summary>
        public void SetItemCDs(TwoData<int, int>[] cds, float delay)
        {
            mItemCDs.Clear();

            if (cds == null)
                return;

            for (int i = 0; i < cds.Length; i++)
            {
                float cdTime = Time.realtimeSinceStartup + cds[i].Second * 0.001f - delay;
                mItemCDs.Add(cds[i].First, cdTime);
            }
        }
        /// <summary>
        /// Seconds left for the item: 0 for an id with no entry, and negative once the end time has
        /// passed. For example, an end time of 102.8 read at 103 gives -0.2.
        /// </summary>
        public float GetItemCD(int itemID)
        {
            if (mItemCDs.ContainsKey(itemID))
            {
                float t = mItemCDs[itemID] - Time.realtimeSinceStartup;
                return t;
            }
            return 0;
        }
        #endregion

        #region 发送消息

        /// <summary>
        /// Writes the count as a short, then each item through its own Write. itemDatas must be
        /// non-null and must contain no null entries.
        /// </summary>
        public static void WriteItemsData(Stream s, ItemBaseData[] itemDatas)
        {
            StreamUtils.Write(s, (short)itemDatas.Length);

            for (int i = 0; i < itemDatas.Length; i++)
            {
                itemDatas[i].Write(s);
            }
        }

        #endregion
    }
}
