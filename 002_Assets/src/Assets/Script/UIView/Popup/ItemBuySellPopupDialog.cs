/*
 * Drives a quantity dialog for four trade kinds chosen by the first parameter: selling from the
 * bag, buying from the mall or honour shop, buying gamble equipment from a shop, and mailing an
 * item. SetParam unpacks each kind's parameter layout, shows the matching title and icon, and
 * seeds the count. OnUpdateNumbers clamps each typed or stepped count to what can be paid for and
 * what is held, then reprices the total. OnConfirm sends the matching network message, or for mail
 * returns the index and count through the base confirm, and then closes.
 */
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Scrolling;
using Assets.Script.UIView.Society;

namespace Assets.Script.UIView.Popup
{
    // 物品买卖对话框
    public class ItemBuySellPopupDialog : PopupDialogView
    {
        #region 成员变量
        public UILabel 卖出标题;
        public UILabel 购买标题;
        public UILabel 邮寄标题;
        public UISprite 货币图标;
        public UILabel 总价格;
        public GameObject 物品图标;
        public UIInput 数量;
        public UILabel 选玩家名;

        private int mItemIndex;
        private int mItemID;
        private int mItemCount;
        private 货币类型 mPriceType;
        private int mPrices;
        /// <summary>
        /// Upper bound on the count: the number of items held when selling or mailing, or the
        /// number of units the player's currency covers when buying.
        /// </summary>
        private int mCanPriceCount;
        private int mShopMallID;
        /// <summary>
        /// Set only for mall and honour purchases that pass a seventh bool. When true, the count is
        /// fixed at 1 and a recipient must be chosen.
        /// </summary>
        private bool mItemMallGiftToPlayer;

        public 物品买卖类型 买卖类型 = 物品买卖类型.max;
        /// <summary>
        /// Stays empty until a player is picked, and the mall buy message carries it.
        /// </summary>
        private string mSelectGiftPlayerID = string.Empty;
        #endregion

        #region 界面刷新
        protected override void SetParam(params object[] ps)
        {
            if (ps.Length <= 0)
                return;

            // ps[0] must be a boxed 物品买卖类型, and the rest of the layout depends on it. For example,
            // a bag sale expects (type, ItemBaseData, 货币类型, price).
            买卖类型 = (物品买卖类型)ps[0];

            switch (买卖类型)
            {
                case 物品买卖类型.背包卖出:
                    邮寄标题.gameObject.SetActive(false);
                    购买标题.gameObject.SetActive(false);
                    卖出标题.gameObject.SetActive(true);
                    货币图标.gameObject.SetActive(true);
                    总价格.gameObject.SetActive(true);

                    ItemBaseData itemData = ps[1] as ItemBaseData;
                    mPriceType = (货币类型)ps[2];
                    mPrices = (int)ps[3];
                    IconViewDynamicItem imd = SharedUIViewData.AddDynamicItemIcon(itemData, 物品图标);
                    imd.SetData(BagType.bag, itemData);
                    mItemIndex = itemData.index;
                    mItemID = itemData.id;
                    mItemCount = itemData.count;

                    // 99999 asks for the largest count, which OnUpdateNumbers then clamps to the
                    // held count.
                    OnUpdateNumbers(99999);
                    break;
                case 物品买卖类型.商城买入:
                case 物品买卖类型.荣誉商店买入:
                    邮寄标题.gameObject.SetActive(false);
                    卖出标题.gameObject.SetActive(false);
                    购买标题.gameObject.SetActive(true);
                    货币图标.gameObject.SetActive(true);
                    总价格.gameObject.SetActive(true);

                    // Mall layout: (type, shop id, item id, count, 货币类型, price, optional gift
                    // flag).
                    mShopMallID = (int)ps[1];
                    mItemID = (int)ps[2];
                    mItemCount = (int)ps[3];
                    mPriceType = (货币类型)ps[4];
                    mPrices = (int)ps[5];
                    
                    if (ps.Length >= 7)
                        mItemMallGiftToPlayer = (bool)ps[6];

                    if (mItemMallGiftToPlayer)
                        mItemCount = 1;

                    IconViewStaticItem sms = SharedUIViewData.AddStaticItemIcon(mItemID, 0, 物品图标);
                    sms.SetData(mItemID, 0, false);
                    
                    // Purchases start at a count of 1.
                    OnUpdateNumbers(1);
                    break;
                case 物品买卖类型.商店买入:
                    邮寄标题.gameObject.SetActive(false);
                    卖出标题.gameObject.SetActive(false);
                    购买标题.gameObject.SetActive(true);
                    货币图标.gameObject.SetActive(true);
                    总价格.gameObject.SetActive(true);

                    // Shop layout: (type, row index, 货币类型, price, 装备物品类型).
                    mItemIndex = (int)ps[1];
                    mPriceType = (货币类型)ps[2];
                    mPrices = (int)ps[3];
                    装备物品类型 equipType = (装备物品类型)ps[4];

                    IconViewGambleEquip ige = SharedUIViewData.AddGambleEquipIcon(equipType, 物品图标);
                    ige.SetData(equipType, true);

                    OnUpdateNumbers(99999);
                    break;
                case 物品买卖类型.邮寄物品:
                    卖出标题.gameObject.SetActive(false);
                    购买标题.gameObject.SetActive(false);
                    货币图标.gameObject.SetActive(false);
                    // Mailing hides the whole price row and shows only the count.
                    总价格.transform.parent.gameObject.SetActive(false);
                    邮寄标题.gameObject.SetActive(true);

                    ItemBaseData mailItemData = ps[1] as ItemBaseData;
                    mItemIndex = mailItemData.index;
                    mItemID = mailItemData.id;
                    mItemCount = mailItemData.count;
                    IconViewDynamicItem mailItem = SharedUIViewData.AddDynamicItemIcon(mailItemData, 物品图标);
                    mailItem.SetData(BagType.bag, mailItemData);
                    mItemCount = mailItemData.count;
                    OnUpdateNumbers(1);
                    break;
            }

            // The currency icon is looked up in PropLuaTable by the price type's int value.
            PropLuaTable.ValDesc prop = PropLuaTable.Inst[(int)mPriceType];
            货币图标.spriteName = prop.Image;

            if (mItemMallGiftToPlayer)
                选玩家名.transform.parent.gameObject.SetActive(true);
            else
                选玩家名.transform.parent.gameObject.SetActive(false);

            // Registered after the count was seeded above, so that initial value does not trigger
            // OnInputChanged.
            EventDelegate.Add(数量.onChange, OnInputChanged);
        }

        private void OnOpenSelectPlayer()
        {
            Popup(弹框类型.选择玩家, OnPlayerSelected, mSelectGiftPlayerID);
        }

        /// <summary>
        /// On 确认, ps is read as (player ID, display name); returning true lets the selector close.
        /// </summary>
        private bool OnPlayerSelected(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                mSelectGiftPlayerID = ps[0] as string;
                选玩家名.text = ps[1] as string;
            }
            return true;
        }

        /// <summary>
        /// The limit is refreshed first; the count is then capped by the limit, capped by
        /// mItemCount and raised to at least 1. Example: money 250 and price 100 give a limit of 2,
        /// so typing 5 becomes 2 with a total of 200. A limit of 0 still ends at 1.
        /// </summary>
        private void OnUpdateNumbers(int num)
        {
            UpdatePrices();
            if (num > mCanPriceCount)
                num = mCanPriceCount;
            if (num > mItemCount)
                num = mItemCount;
            if (num < 1)
                num = 1;
            数量.value = num.ToString();
            总价格.text = (num * mPrices).ToString();
        }

        private void OnInputChanged()
        {
            int num = 0;
            // Text that does not parse as an int leaves the field as typed until a valid number
            // arrives.
            if (!int.TryParse(数量.value, out num))
                return;
            OnUpdateNumbers(num);
        }

        /// <summary>
        /// Steps from the current text in the field, and nothing changes if that text does not
        /// parse.
        /// </summary>
        private void DoChangeNum(int change)
        {
            if (change == 0)
                return;
            int num = 0;
            if (!int.TryParse(数量.value, out num))
                return;
            num += change;
            OnUpdateNumbers(num);
        }

        public void UpdatePrices()
        {
            switch (买卖类型)
            {
                case 物品买卖类型.背包卖出:
                case 物品买卖类型.邮寄物品:
                    mCanPriceCount = mItemCount;
                    break;
                case 物品买卖类型.商城买入:
                case 物品买卖类型.商店买入:
                case 物品买卖类型.荣誉商店买入:
                    long have = 0;
                    switch (mPriceType)
                    {
                        case 货币类型.铜钱:
                            have = LocalPlayer.Inst.ConsumeInfo.Money;
                            break;
                        case 货币类型.元宝:
                            have = LocalPlayer.Inst.ConsumeInfo.Gold;
                            break;
                        case 货币类型.荣誉:
                            have = LocalPlayer.Inst.ConsumeInfo.Honour;
                            break;
                    }
                    // Integer division rounds down; for example, 950 honour at a price of 300
                    // allows 3. Currency types other than the three listed count as 0 held.
                    mCanPriceCount = (int)(have / mPrices);
                    break;
            }
        }

        private void OnAddOne()
        {
            DoChangeNum(1);
        }

        private void OnSubOne()
        {
            DoChangeNum(-1);
        }

        private void OnAddTeen()
        {
            DoChangeNum(10);
        }

        private void OnSubTeen()
        {
            DoChangeNum(-10);
        }
        #endregion

        #region 消息
        protected override object[] GetParams(弹框按钮 t)
        {
            if (t == 弹框按钮.确认)
            {
                switch (买卖类型)
                {
                    case 物品买卖类型.邮寄物品:
                        // Mail returns (item index, count) to the caller's callback through
                        // base.OnConfirm.
                        return new object[] { mItemIndex, int.Parse(数量.value) };
                }
            }

            return base.GetParams(t);
        }

        protected override void OnConfirm()
        {
            // A gift with no recipient chosen closes the dialog without buying.
            if (mItemMallGiftToPlayer && string.IsNullOrEmpty(mSelectGiftPlayerID))
            {
                OnClose();
                return;
            }

            switch (买卖类型)
            {
                case 物品买卖类型.背包卖出:
                    ItemBaseData item = AutoSingleT<SharedItemBag>.Inst[(short)mItemIndex];
                    if (null != item)
                    {
                        if (item.ItemType == 物品类型.装备)
                        {
                            EquipItemData equipItem = item as EquipItemData;
                            if (null != equipItem)
                            {
                                // The first inlaid slot (itemId above 0) diverts to a confirmation
                                // prompt, whose 确认 runs OnRealSellItem, and this dialog closes
                                // straight away.
                                foreach (EquipItemData.SlotedAttr sa in equipItem.slotAttrs.Values)
                                {
                                    if (sa.itemId > 0)
                                    {
                                        PopupDialogView.Popup(弹框类型.确认提示, OnRealSellItem, 
                                            SharedShowStrings.出售提示.ToString(),
                                            SharedShowStrings.该装备所镶嵌的宝石.ToString() + "/" +
                                                SharedShowStrings.咒文会随之消失.ToString() + "，" +
                                                SharedShowStrings.确认出售.ToString() + "？");
                                        OnClose();
                                        return;
                                    }
                                }
                            }
                        }

                        // Items with no inlays are sold at once, with the count from this dialog.
                        OnRealSellItem(弹框按钮.确认);
                    }
                    break;
                case 物品买卖类型.商城买入:
                case 物品买卖类型.荣誉商店买入:
                    // The count is parsed from the field, which OnUpdateNumbers has already
                    // clamped.
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_BuyItemMall.Create(mShopMallID, int.Parse(数量.value), mSelectGiftPlayerID));
                    break;
                case 物品买卖类型.商店买入:
                    // Shop purchases send only the row index, so the count field is not used.
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_BuyGamblItem.Create(mItemIndex));
                    break;
                case 物品买卖类型.邮寄物品:
                    base.OnConfirm();
                    break;
            }

            OnClose();
        }

        private bool OnRealSellItem(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_SellItem.Create(mItemIndex, int.Parse(数量.value)));
            return true;
        }
        #endregion
    }
}
