/*
 * Extends the item detail popup for inlay work. After the base parameters, it reads a slot index
 * and an optional currency cost. UpdateUnitState then shows one action button for each 操作类型: 合成,
 * 镶嵌 for 选中, 取下 or 卸下 for 取下, 发送 or close for 发送, and otherwise close or use. For inlaying and
 * unloading it also shows the cost, coloured by whether the local player can pay it. On 确认,
 * GetParams returns the item to the caller's callback, either as data or as id and count, together
 * with the slot index.
 */
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Society;

using 物品大类 = Assets.Script.LuaSupport.LuaDataTable.咒文物品类型;

namespace Assets.Script.UIView.Popup
{
    // 物品详细信息对话框
    public class InlayItemDetailDialog : ItemDetailsPopupDialog
    {
        #region 成员变量
        public GameObject 合成按钮;
        public GameObject 镶嵌按钮;
        public GameObject 卸下按钮;
        public UISprite 消耗货币图标;
        public UILabel 消耗货币;

        /// <summary>
        /// 货币类型.max means no cost was given, and it stays that way unless SetParam finds a 货币类型
        /// after the slot index.
        /// </summary>
        private 货币类型 mCoinType = 货币类型.max;
        private int mCoinNum = 0;

        /// <summary>
        /// Slot index handed back in the confirm result; it stays 0 unless SetParam reads one.
        /// </summary>
        private byte mSlotIndex = 0;
        #endregion

        protected override void SetParam(params object[] ps)
        {
            // Steps past what the base consumes: an optional 物品操作类型, then either one ItemBaseData
            // or two other values. Example: (选中, itemData, (byte)2, 货币类型.铜钱, 500) leaves
            // beginIndex at 2, which gives slot 2 and a cost of 500 in 铜钱.
            int beginIndex = 0;
            base.SetParam(ps);
            if (ps[beginIndex] is 物品操作类型)
                ++beginIndex;
            if (ps[beginIndex] is ItemBaseData)
                ++beginIndex;
            else
                beginIndex += 2;

            if (beginIndex < ps.Length)
                mSlotIndex = (byte)ps[beginIndex++];
            // The cost is read only when a 货币类型 follows, and the element after it must then be its
            // amount as an int.
            if (beginIndex < ps.Length && ps[beginIndex] is 货币类型)
            {
                mCoinType = (货币类型)ps[beginIndex++];
                mCoinNum = (int)ps[beginIndex++];
            }
        }

        #region 界面刷新
        /// <summary>
        /// The base refresh runs first and this switch then overrides button visibility. Each
        /// button is null-checked, but 消耗货币 is used unchecked in every branch, so it must be
        /// assigned.
        /// </summary>
        protected override void UpdateUnitState()
        {
            base.UpdateUnitState();

            switch (操作类型)
            {
                case 物品操作类型.合成:
                    if (null != 领取按钮)
                        领取按钮.SetActive(false);
                    if (null != 关闭按钮)
                        关闭按钮.SetActive(false);
                    if (null != 发送按钮)
                        发送按钮.SetActive(false);
                    if (null != 取下按钮)
                        取下按钮.SetActive(false);
                    if (null != 使用按钮)
                        使用按钮.SetActive(false);
                    if (null != 卸下按钮)
                        卸下按钮.SetActive(false);
                    if (null != 镶嵌按钮)
                        镶嵌按钮.SetActive(false);

                    if (null != 合成按钮)
                        合成按钮.SetActive(true);

                    // The parent of 消耗货币 is the whole cost row, so hiding it hides both the icon
                    // and the amount when there is nothing to pay.
                    消耗货币.transform.parent.gameObject.SetActive(false);
                    break;
                case 物品操作类型.选中:
                    if (null != 使用按钮)
                        使用按钮.SetActive(false);
                    if (null != 合成按钮)
                        合成按钮.SetActive(false);
                    if (null != 领取按钮)
                        领取按钮.SetActive(false);
                    if (null != 关闭按钮)
                        关闭按钮.SetActive(false);
                    if (null != 发送按钮)
                        发送按钮.SetActive(false);
                    if (null != 取下按钮)
                        取下按钮.SetActive(false);
                    if (null != 卸下按钮)
                        卸下按钮.SetActive(false);

                    if (null != 镶嵌按钮)
                        镶嵌按钮.SetActive(true);

                    消耗货币.transform.parent.gameObject.SetActive(true);

                    // The currency icon comes from the PropLuaTable entry keyed by the currency's
                    // int value, and the previous sprite stays if there is no entry.
                    PropLuaTable.ValDesc prop = PropLuaTable.Inst[(int)mCoinType];
                    if (null != prop)
                        消耗货币图标.spriteName = prop.Image;

                    long haveNum = LocalPlayer.Inst.GetHasedCoinNum(mCoinType);
                    // Example: holding 300 against a cost of 500 shows "500" in red, while holding
                    // 500 or more shows it in white.
                    if (haveNum >= mCoinNum)
                        消耗货币.color = Color.white;
                    else
                        消耗货币.color = Color.red;

                    消耗货币.text = mCoinNum.ToString();
                    break;
                case 物品操作类型.取下:
                    if (null != 合成按钮)
                        合成按钮.SetActive(false);
                    if (null != 领取按钮)
                        领取按钮.SetActive(false);
                    if (null != 使用按钮)
                        使用按钮.SetActive(false);
                    if (null != 关闭按钮)
                        关闭按钮.SetActive(false);
                    if (null != 发送按钮)
                        发送按钮.SetActive(false);
                    if (null != 镶嵌按钮)
                        镶嵌按钮.SetActive(false);

                    // Unloading with a cost is offered only while an EquipInlayView instance
                    // exists. Otherwise the plain 取下 button appears with no cost row.
                    if (null != UISingleViewFadePanel<EquipInlayView>.Inst)
                    {
                        if (null != 取下按钮)
                            取下按钮.SetActive(false);
                        if (null != 卸下按钮)
                            卸下按钮.SetActive(true);

                        消耗货币.transform.parent.gameObject.SetActive(true);

                        // Same icon lookup and affordability colouring as the 选中 case, applied to
                        // the unload cost.
                        PropLuaTable.ValDesc unloadProp = PropLuaTable.Inst[(int)mCoinType];
                        if (null != unloadProp)
                            消耗货币图标.spriteName = unloadProp.Image;

                        long unloadHaveNum = LocalPlayer.Inst.GetHasedCoinNum(mCoinType);
                        if (unloadHaveNum >= mCoinNum)
                            消耗货币.color = Color.white;
                        else
                            消耗货币.color = Color.red;

                        消耗货币.text = mCoinNum.ToString();
                    }
                    else
                    {
                        if (null != 卸下按钮)
                            卸下按钮.SetActive(false);
                        if (null != 取下按钮)
                            取下按钮.SetActive(true);

                        消耗货币.transform.parent.gameObject.SetActive(false);
                    }
                    break;
                case 物品操作类型.发送:
                    if (null != 合成按钮)
                        合成按钮.SetActive(false);
                    if (null != 领取按钮)
                        领取按钮.SetActive(false);
                    if (null != 使用按钮)
                        使用按钮.SetActive(false);
                    if (null != 取下按钮)
                        取下按钮.SetActive(false);
                    if (null != 镶嵌按钮)
                        镶嵌按钮.SetActive(false);

                    消耗货币.transform.parent.gameObject.SetActive(false);

                    //如果不是绑定的物品，显示发送按钮
                    if (null != mItemData && !mItemData.binded)
                    {
                        if (null != 关闭按钮)
                            关闭按钮.SetActive(false);
                        if (null != 发送按钮)
                            发送按钮.SetActive(true);
                    }
                    else
                    {
                        if (null != 发送按钮)
                            发送按钮.SetActive(false);
                        if (null != 关闭按钮)
                            关闭按钮.SetActive(true);
                    }
                    break;
                default:
                    // The default case first hides every action button and leaves only 关闭按钮
                    // showing; the check below may swap it for the use button.
                    if (null != 合成按钮)
                        合成按钮.SetActive(false);
                    if (null != 领取按钮)
                        领取按钮.SetActive(false);
                    if (null != 发送按钮)
                        发送按钮.SetActive(false);
                    if (null != 取下按钮)
                        取下按钮.SetActive(false);
                    if (null != 卸下按钮)
                        卸下按钮.SetActive(false);
                    if (null != 镶嵌按钮)
                        镶嵌按钮.SetActive(false);

                    if (null != 使用按钮)
                        使用按钮.SetActive(false);

                    if (null != 关闭按钮)
                        关闭按钮.SetActive(true);

                    //如果是背包里的咒文材料，显示使用按钮
                    if (null != mItemData && mItemData.ItemType == 物品类型.咒文 && AutoSingleT<SharedItemBag>.Inst.IsMyItem(mItemData))
                    {
                        ItemLuaTable.ValDesc item = ItemLuaTable.Inst[mItemData.id];
                        if (null != item)
                        {
                            // The use button replaces close only when the item's table PaterType
                            // is 物品大类.咒文材料0.
                            if (item.PaterType == 物品大类.咒文材料0)
                            {
                                if (null != 关闭按钮)
                                    关闭按钮.SetActive(false);
                                if (null != 使用按钮)
                                    使用按钮.SetActive(true);
                            }
                        }
                    }

                    消耗货币.transform.parent.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// On 确认 with item data, the result is the data plus mSlotIndex, or the data alone while a
        /// MailView instance exists. Without data it is the id, the count and the slot index. Other
        /// buttons defer to the base.
        /// </summary>
        protected override object[] GetParams(弹框按钮 t)
        {
            if (t == 弹框按钮.确认)
            {
                if (null != mItemData)
                {
                    if (mSlotIndex >= 0 && null == UISingleViewFadePanel<MailView>.Inst)
                        return new object[] { mItemData, mSlotIndex };
                    else
                        return new object[] { mItemData };
                }
                else
                {
                    if (mSlotIndex >= 0)
                        return new object[] { mItemID, mItemCount, mSlotIndex };
                    else
                        return new object[] { mItemID, mItemCount };
                }
            }
            else
            {
                return base.GetParams(t);
            }
        }
        #endregion
    }
}
