/*
 * Defines the client-side record for one inventory stack and the comparer that orders bag slot
 * indexes for display. BagItemShowComparer receives slot indexes, not items. It looks each index
 * up in SharedItemBag.Inst and in ItemLuaTable.Inst, then applies the ordering chosen by
 * filterType. ItemBaseData holds the fields read from the server and writes them back in the same
 * order. It also builds colour-tagged display strings from the item's table row. Each subclass
 * only fixes the item type that the base leaves as max.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Objects.Characters;
using System;

namespace Assets.Script.Shared
{
    /// <summary>
    /// Compares two bag slot indexes by their items' table data. Both indexes must be present in
    /// SharedItemBag.Inst and have table rows, because Compare dereferences both lookups without
    /// null checks.
    /// </summary>
    class BagItemShowComparer : IComparer<Int16>
    {
        /// <summary>
        /// CaseInsensitiveComparer treats only strings specially; for the non-string values passed
        /// here it defers to their own IComparable ordering and returns negative, zero or positive.
        /// </summary>
        private System.Collections.CaseInsensitiveComparer ObjectCompare;

        /// <summary>
        /// Chooses the ordering rule. Left at max, Compare falls to the default case and reports
        /// every pair as equal, so a sort applies no key at all.
        /// </summary>
        public 背包筛选类型 filterType = 背包筛选类型.max;

        public BagItemShowComparer()
        {
            ObjectCompare = new System.Collections.CaseInsensitiveComparer();
        }

        #region IComparer 成员

        /// <summary>
        /// Returns a negative value when ii1 should be shown before ii2. Most branches put higher
        /// values first by passing the second item's value as the first argument, as in
        /// Compare(v2.QualityValue, v1.QualityValue).
        /// </summary>
        public int Compare(Int16 ii1, Int16 ii2)
        {
            ItemBaseData item1 = SharedItemBag.Inst[ii1];
            ItemBaseData item2 = SharedItemBag.Inst[ii2];

            ItemLuaTable.ValDesc v1 = ItemLuaTable.Inst[item1.id];
            ItemLuaTable.ValDesc v2 = ItemLuaTable.Inst[item2.id];

            switch (filterType)
            {
                case 背包筛选类型.装备:
                    #region 装备
                    {
                        // t1 and t2 rank each item by its job limit: 0 when it matches the local
                        // player's job, otherwise 所有=1, 孙悟空=2, 猪八戒=3, 嫦娥=4. A limit outside these
                        // cases also stays 0 and ties with the player's own job. Example: for a 嫦娥
                        // player, a 嫦娥 item ranks 0 and a 所有 item ranks 1, so the 嫦娥 item sorts
                        // first.
                        int t1 = 0, t2 = 0;
                        #region 职业
                        if ((int)v1.LimitJob == LocalPlayer.Inst.Job)
                        {
                            t1 = 0;
                        }
                        else
                        {
                            switch (v1.LimitJob)
                            {
                                case 职业类型.所有:
                                    t1 = 1;
                                    break;

                                case 职业类型.孙悟空:
                                    t1 = 2;
                                    break;

                                case 职业类型.猪八戒:
                                    t1 = 3;
                                    break;

                                case 职业类型.嫦娥:
                                    t1 = 4;
                                    break;

                                default:
                                    break;
                            }
                        }

                        if ((int)v2.LimitJob == LocalPlayer.Inst.Job)
                        {
                            t2 = 0;
                        }
                        else
                        {
                            switch (v2.LimitJob)
                            {
                                case 职业类型.所有:
                                    t2 = 1;
                                    break;

                                case 职业类型.孙悟空:
                                    t2 = 2;
                                    break;

                                case 职业类型.猪八戒:
                                    t2 = 3;
                                    break;

                                case 职业类型.嫦娥:
                                    t2 = 4;
                                    break;

                                default:
                                    break;
                            }
                        }
                        #endregion

                        // Within one job rank, items of the same EquipType are ordered by Strong
                        // descending, then QualityValue descending. Items of different EquipType
                        // are ordered by SubType ascending.
                        if (t1 == t2)
                        {
                            #region 装备类型
                            if (v1.EquipType == v2.EquipType)
                            {
                                // The as-casts assume both items are EquipItemData; a
                                // non-equipment item here gives null and fails on .Strong.
                                EquipItemData equipA = item1 as EquipItemData;
                                EquipItemData equipB = item2 as EquipItemData;
                                if (equipA.Strong == equipB.Strong)
                                {
                                    return ObjectCompare.Compare(v2.QualityValue, v1.QualityValue);
                                }
                                else
                                {
                                    return ObjectCompare.Compare(equipB.Strong, equipA.Strong);
                                }
                            }
                            #endregion
                            else
                            {
                                return ObjectCompare.Compare(v1.SubType, v2.SubType);
                            }
                        }
                        else
                        {
                            // Lower rank first, so items for the player's own job come before
                            // items for all jobs, which come before items for other jobs.
                            return ObjectCompare.Compare(t1, t2);
                        }
                    }
                #endregion

                case 背包筛选类型.消耗品:
                    #region 消耗品
                    {
                        // Consumables of the same ItemType compare by their fields; consumables of
                        // different types put 礼包 first.
                        if (v1.ItemType == v2.ItemType)
                        {
                            // 礼包 items are ordered by QualityValue descending, then LimitLV
                            // descending, then id ascending, then larger stacks first. This branch
                            // always returns, so the SubType check below only sees other types.
                            if (v1.ItemType == 物品类型.礼包)
                            {
                                if (v1.QualityValue == v2.QualityValue)
                                {
                                    if (v2.LimitLV == v1.LimitLV)
                                    {
                                        if (item1.id == item2.id)
                                        {
                                            return ObjectCompare.Compare(item2.count, item1.count);
                                        }
                                        else
                                        {
                                            return ObjectCompare.Compare(item1.id, item2.id);
                                        }
                                    }
                                    else
                                    {
                                        return ObjectCompare.Compare(v2.LimitLV, v1.LimitLV);
                                    }
                                }
                                else
                                {
                                    return ObjectCompare.Compare(v2.QualityValue, v1.QualityValue);
                                }
                            }
                            // Other consumables are ordered by SubType ascending, then
                            // QualityValue descending, LimitLV descending, id ascending and count
                            // descending.
                            if (v1.SubType == v2.SubType)
                            {
                                if (v1.QualityValue == v2.QualityValue)
                                {
                                    if (v1.LimitLV == v2.LimitLV)
                                    {
                                        if (item1.id == item2.id)
                                        {
                                            return ObjectCompare.Compare(item2.count, item1.count);
                                        }
                                        else
                                        {
                                            return ObjectCompare.Compare(item1.id, item2.id);
                                        }
                                    }
                                    else
                                    {
                                        return ObjectCompare.Compare(v2.LimitLV, v1.LimitLV);
                                    }
                                }
                                else
                                {
                                    return ObjectCompare.Compare(v2.QualityValue, v1.QualityValue);
                                }
                            }
                            else
                            {
                                return ObjectCompare.Compare(v1.SubType, v2.SubType);
                            }
                        }
                        else
                        {
                            // The item whose type is 礼包 goes first; whenever v1 is not 礼包 the
                            // result is 1.
                            if (v1.ItemType == 物品类型.礼包)
                            {
                                return -1;
                            }
                            return 1;
                        }
                    }
                #endregion

                case 背包筛选类型.宝石:
                    #region 宝石
                    {
                        {
                            // Gems are ordered by SubType ascending, then id descending, then
                            // larger stacks first.
                            if (v1.SubType == v2.SubType)
                            {
                                if (item2.id == item1.id)
                                {
                                    return ObjectCompare.Compare(item2.count, item1.count);
                                }
                                else
                                {
                                    return ObjectCompare.Compare(item2.id, item1.id);
                                }
                            }
                            else
                            {
                                return ObjectCompare.Compare(v1.SubType, v2.SubType);
                            }
                        }
                    }
                #endregion

                case 背包筛选类型.咒文:
                    #region 咒文
                    {
                        {
                            // Scrolls follow the gem rule, except that SubType is descending.
                            if (v1.SubType == v2.SubType)
                            {
                                if (item2.id == item1.id)
                                {
                                    return ObjectCompare.Compare(item2.count, item1.count);
                                }
                                else
                                {
                                    return ObjectCompare.Compare(item2.id, item1.id);
                                }
                            }
                            else
                            {
                                return ObjectCompare.Compare(v2.SubType, v1.SubType);
                            }
                        }
                    }
                #endregion

                case 背包筛选类型.材料和任务:
                    #region 材料和任务
                    {
                        // Ranks each item by type: 前后缀=0, 材料=1, 任务=2. Any other type keeps 0 and
                        // so shares the 前后缀 rank. Different ranks sort ascending.
                        int t1 = 0, t2 = 0;
                        #region 职业
                        switch (v1.ItemType)
                        {
                            case 物品类型.前后缀:
                                t1 = 0;
                                break;

                            case 物品类型.材料:
                                t1 = 1;
                                break;

                            case 物品类型.任务:
                                t1 = 2;
                                break;

                            default:
                                break;
                        }

                        switch (v2.ItemType)
                        {
                            case 物品类型.前后缀:
                                t2 = 0;
                                break;

                            case 物品类型.材料:
                                t2 = 1;
                                break;

                            case 物品类型.任务:
                                t2 = 2;
                                break;

                            default:
                                break;
                        }

                        if (t1 == t2)
                        {
                            // 前后缀 items are ordered by LimitLV descending, then QualityValue
                            // descending, then id ascending, then count descending.
                            if (v1.ItemType == 物品类型.前后缀)
                            {
                                if (v1.LimitLV != v2.LimitLV)
                                {
                                    return ObjectCompare.Compare(v2.LimitLV, v1.LimitLV);
                                }
                                else if (v1.QualityValue != v2.QualityValue)
                                {
                                    return ObjectCompare.Compare(v2.QualityValue, v1.QualityValue);
                                }
                                else
                                {
                                    if (item1.id == item2.id)
                                    {
                                        return ObjectCompare.Compare(item2.count, item1.count);
                                    }
                                    else
                                    {
                                        return ObjectCompare.Compare(item1.id, item2.id);
                                    }
                                }
                            }
                            else if (v1.ItemType == 物品类型.材料)
                            {
                                // 材料 items are ordered by SubType ascending, then id descending,
                                // then count descending.
                                if (v1.SubType != v2.SubType)
                                {
                                    return ObjectCompare.Compare(v1.SubType, v2.SubType);
                                }
                                else
                                {
                                    if (item2.id == item1.id)
                                    {
                                        return ObjectCompare.Compare(item2.count, item1.count);
                                    }
                                    else
                                    {
                                        return ObjectCompare.Compare(item2.id, item1.id);
                                    }
                                }
                            }
                            else
                            {
                                // Remaining items of equal rank, such as 任务, are ordered by
                                // QualityValue descending, then id descending, then count
                                // descending. The branch is picked by v1's type alone.
                                if (v1.QualityValue != v2.QualityValue)
                                {
                                    return ObjectCompare.Compare(v2.QualityValue, v1.QualityValue);
                                }
                                else
                                {
                                    if (item2.id == item1.id)
                                    {
                                        return ObjectCompare.Compare(item2.count, item1.count);
                                    }
                                    else
                                    {
                                        return ObjectCompare.Compare(item2.id, item1.id);
                                    }
                                }
                            }
                        }
                        else
                        {
                            return ObjectCompare.Compare(t1, t2);
                        }
                        #endregion
                    }
                    #endregion

                default:
                    // Reached when filterType is max or any value without a case; every pair
                    // compares equal.
                    return 0;
            }
        }

        #endregion

    }

    /// <summary>
    /// One stack in a slot, as read from the server. index is the slot key used by SharedItemBag,
    /// and count is the stack size.
    /// </summary>
    public class ItemBaseData
    {
        /// <summary>
        /// Slot index; -1 until a reader assigns it.
        /// </summary>
        public Int16 index = -1;

        public int id = (int)-1;

        public Int16 count = 0;

        /// <summary>
        /// Stays max when the server sends a bind byte other than 0 or 1, because the readers map
        /// only those two values.
        /// </summary>
        public 绑定类型 bindType = 绑定类型.max;

        public bool binded = false;

        /// <summary>
        /// SharedItemBag.ReadSingleItemData sets this to true for single-item updates flagged as
        /// new, and to false for list reads.
        /// </summary>
        public bool isNew = false;

        /// <summary>
        /// The base returns max. Each subclass returns its fixed 物品类型, and the bag code switches on
        /// this value to choose grid lists.
        /// </summary>
        public virtual 物品类型 ItemType
        {
            get { return 物品类型.max; }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two records are equal when their type, id, count, bindType and binded all match. index
        /// and isNew are not compared, so the same kind of stack in two different slots compares
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ItemBaseData baseData = obj as ItemBaseData;

            if (baseData == null)
            {
                return false;
            }

            if (ItemType != baseData.ItemType)
            {
                return false;
            }

            if (id != baseData.id)
            {
                return false;
            }

            if (count != baseData.count)
            {
                return false;
            }

            if (bindType != baseData.bindType)
            {
                return false;
            }

            if (binded != baseData.binded)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes index, id, count, bindType as a byte, then binded. This is the same field order
        /// that SharedItemBag's readers consume.
        /// </summary>
        public virtual void Write(Stream s)
        {
            StreamUtils.Write(s, index);
            StreamUtils.Write(s, id);
            StreamUtils.Write(s, count);
            StreamUtils.Write(s, (byte)bindType);
            StreamUtils.Write(s, binded);
        }

        /// <summary>
        /// Wraps the table name in a colour tag taken from the row's quality colour and closes it
        /// with [-]. For example, colour ffffff and name X give "[ffffff]X[-]". Returns an empty
        /// string when id has no table row.
        /// </summary>
        public virtual string Text
        {
            get
            {
                string s = string.Empty;
                ItemLuaTable.ValDesc vDesc = ItemLuaTable.Inst[id];
                if (vDesc == null)
                {
                    return s;
                }
                s += "[" + vDesc.QualityColorHTTPStr + "]";
                s += vDesc.Name;
                s += "[-]";
                return s;
            }
        }

        /// <summary>
        /// colorText is used as given. With richText true the result is &lt;font
        /// color="C"&gt;[Name]&lt;/font&gt;; with false it is [C][Name][-]. For C = 00ff00 and name
        /// X, that gives &lt;font color="00ff00"&gt;[X]&lt;/font&gt; or [00ff00][X][-]. Returns an
        /// empty string when id has no table row.
        /// </summary>
        public virtual string ChatText(string colorText, bool richText)
        {
            ItemLuaTable.ValDesc vDesc = ItemLuaTable.Inst[id];
            if (vDesc == null)
            {
                return string.Empty;
            }
            string s = string.Empty;
            if (richText)
            {
                s = "<font color=\"" + colorText + "\">[";
            }
            else
            {
                s = "[" + colorText + "][";
            }
            s += vDesc.Name;
            if (richText)
            {
                s += "]</font>";
            }
            else
            {
                s += "][-]";
            }
            return s;
        }
    }

    /// <summary>
    /// These subclasses add no fields; each only reports its 物品类型, so ItemType-based switches and
    /// Equals can tell them apart.
    /// </summary>
    public class RestoreItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.恢复; }
        }
    }

    public class MaterialItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.材料; }
        }
    }

    public class GiftsItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.礼包; }
        }
    }

    public class ScrollItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.咒文; }
        }
    }

    public class GemItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.宝石; }
        }
    }

    public class PrefixItemData : ItemBaseData
    {
        public override 物品类型 ItemType
        {
            get { return 物品类型.前后缀; }
        }
    }
}
