/*
 * Displays shop entries and the mall list. ItemGottaUnit shows one exchange entry and opens a buy
 * dialog for the honour shop. ItemMallItem shows a mall entry with its list price and any
 * discounted price, can run a free-claim countdown, and routes buy, gift and claim presses.
 * ItemMallView filters the shared mall list by the selected tab and fills a scrolling table, whose
 * add callback then configures each ItemMallItem. Every affordability check maps 货币类型 to Gold,
 * Money or Honour in LocalPlayer.Inst.ConsumeInfo and reads the balance fresh; any other currency
 * type counts as a balance of zero.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.VIP;
using UnityEngine;

namespace Assets.Script.UIView.Item
{
    public class ItemGottaUnit : MonoBehaviour
    {
        public GameObject 物品图标;

        public UILabel 物品名;

        public UISprite 货币图标;

        public UILabel 货币数量;

        public UIButton 兑换按钮;

        public Color 价格原始颜色 = Color.white;

        int mMallID = 0;

        int mItemID = 0;

        int mPrices = 0;

        货币类型 mPriceType = 货币类型.max;

        /// <summary>
        /// Ids and price are stored before the table lookups, so OnGottaItem still uses the new
        /// values when a missing item or currency row causes an early return. In that case the
        /// previous icon and labels stay on screen.
        /// </summary>
        public void UpdateUnit(int gooddID, int itemID, int count, 货币类型 ct, int ps)
        {
            mMallID = gooddID;
            mItemID = itemID;
            mPriceType = ct;
            mPrices = ps;
            if (ItemLuaTable.Inst[itemID] == null)
            {
                return;
            }
            ItemLuaTable.ValDesc itemValue = ItemLuaTable.Inst[itemID];
            if (PropLuaTable.Inst[(int)ct] == null)
            {
                return;
            }
            PropLuaTable.ValDesc propValue = PropLuaTable.Inst[(int)ct];
            // The old icon is removed before a new one is added, so a unit that is updated more
            // than once does not stack icons.
            IconViewItemBase.DestroyFromParent(物品图标);
            IconViewStaticItem icon = SharedUIViewData.AddStaticItemIcon(itemID, 1, 物品图标, null, false);
            icon.SetData(itemID, 1, true, true);
            物品名.text = itemValue.Name;
            货币图标.spriteName = propValue.Image;
            货币数量.text = ps.ToString();
            // A currency type outside the three cases leaves curMon at 0, so any positive price
            // shows in red and the button is disabled.
            long curMon = 0;
            switch (mPriceType)
            {
                case 货币类型.元宝:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Gold;
                    break;
                case 货币类型.铜钱:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Money;
                    break;
                case 货币类型.荣誉:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Honour;
                    break;
            }
            // Example: with Honour 500 and a price of 600, the amount turns red and the exchange
            // button is disabled; at 600 or more the original colour returns and the button is
            // enabled.
            if (curMon < mPrices)
            {
                货币数量.color = Color.red;
                兑换按钮.isEnabled = false;
            }
            else
            {
                货币数量.color = 价格原始颜色;
                兑换按钮.isEnabled = true;
            }
        }

        public void OnGottaItem()
        {
            // The dialog carries out the purchase; this unit never sends a network message itself.
            PopupDialogView.Popup(弹框类型.买卖物品, 物品买卖类型.荣誉商店买入, mMallID, mItemID, 999999999, mPriceType, mPrices, false);
        }
    }

    class ItemMallItem : MonoBehaviour
    {
        public GameObject 图标;

        public UILabel 商品名;

        public UILabel 商品简介;

        public UISprite 货币图标;

        public GameObject 折扣蒙板;

        public UILabel 原价;

        public UILabel 现价;

        public UILabel 免费领取倒计时;

        public UIButton 赠送按钮;

        public UIButton 购买按钮;

        public GameObject 购买状态;

        public GameObject 领取状态;

        public Color 价格原始颜色 = Color.white;

        int mMallID = 0;

        int mItemID = 0;

        int mItemCount = 0;

        int mPrices = 0;

        货币类型 mPriceType = 货币类型.max;

        /// <summary>
        /// Overload for a free item. rt is a Time.realtimeSinceStartup reading and d is the
        /// remaining duration measured at that moment. The normal setup runs first, and then this
        /// overload turns the countdown on and starts DoTimer.
        /// </summary>
        public void SetParams(ItemMallData item, ScrollViewport svp, float rt, float d)
        {
            SetParams(item, svp);
            免费领取倒计时.gameObject.SetActive(true);
            领取状态.SetActive(false);
            购买状态.SetActive(true);
            StartCoroutine(DoTimer(rt, d));
        }

        /// <summary>
        /// Before each phase the remaining time is recomputed as d minus the time elapsed since rt,
        /// and clamped at 0. The phases run in order: whole days, then hours and minutes, then
        /// minutes and seconds.
        /// </summary>
        IEnumerator DoTimer(float rt, float d)
        {
            float delay = d - (Time.realtimeSinceStartup - rt);
            if (delay < 0)
            {
                delay = 0;
            }
            // Example: a remaining time of 90000 gives day 1 and a remainder of 3600, so the
            // coroutine shows 1 day and waits 3601 s before the hour phase recomputes.
            int day = (int)(delay / 86400f);
            if (day > 0)
            {
                float overplus = delay % 86400f;
                免费领取倒计时.text = day.ToString() + SharedShowStrings.天;
                yield return new WaitForSeconds(overplus + 1);
            }
            delay = d - (Time.realtimeSinceStartup - rt);
            if (delay < 0)
            {
                delay = 0;
            }
            // Example: a remaining time of 3725 gives hour 1, opMin 2 and opSec 5. The label shows
            // 01:02, then after a 6 s wait it shows 01:01, and after that it drops one minute
            // every 60 s.
            int hour = (int)(delay / 3600f);
            if (hour > 0)
            {
                float overplus = delay % 3600f;
                int opMin = (int)(overplus / 60f);
                float opSec = overplus % 60f;
                免费领取倒计时.text = hour.ToString("D2") + SharedShowStrings.时 + ":" + opMin.ToString("D2") + SharedShowStrings.分;
                yield return new WaitForSeconds(opSec + 1);
                opMin--;
                if (opMin < 0)
                {
                    hour--;
                    opMin = 59;
                }
                免费领取倒计时.text = hour.ToString("D2") + SharedShowStrings.时 + ":" + opMin.ToString("D2") + SharedShowStrings.分;
                // When the minute count drops below zero, one hour is borrowed and the count
                // becomes 59. The loop ends once the hour count reaches zero, and the next phase
                // rereads the clock.
                while (hour > 0)
                {
                    yield return new WaitForSeconds(60f);
                    opMin--;
                    if (opMin < 0)
                    {
                        hour--;
                        if (hour < 0)
                        {
                            break;
                        }
                        opMin = 59;
                    }
                    免费领取倒计时.text = hour.ToString("D2") + SharedShowStrings.时 + ":" + opMin.ToString("D2") + SharedShowStrings.分;
                }
            }
            delay = d - (Time.realtimeSinceStartup - rt);
            if (delay < 0)
                delay = 0;
            // The first wait covers only the fractional second, so later ticks line up with whole
            // seconds. Example: 75.4 gives min 1 and sec 15; after 0.4 s the label shows 01:15.
            int min = Mathf.FloorToInt(delay / 60f);
            int sec = Mathf.FloorToInt(delay % 60f);
            float overMillSec = delay % 60f - sec;
            yield return new WaitForSeconds(overMillSec);
            免费领取倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
            // The remainder is rounded to whole seconds and counted down one per second, formatted
            // as mm:ss.
            int overDelay = Mathf.RoundToInt(d - (Time.realtimeSinceStartup - rt));
            while (overDelay > 0)
            {
                yield return new WaitForSeconds(1);
                overDelay--;
                min = overDelay / 60;
                sec = overDelay % 60;
                免费领取倒计时.text = min.ToString("D2") + ":" + sec.ToString("D2");
            }
            // At zero the entry switches to the claim state, so the next OnBuyItem sends the
            // free-claim message.
            免费领取倒计时.gameObject.SetActive(false);
            购买状态.SetActive(false);
            领取状态.SetActive(true);
            UpdateState();
        }

        /// <summary>
        /// A DPrices value above 0 becomes the effective price; otherwise the list price is used.
        /// This method also resets the entry to the buy state, so the timed overload must run after
        /// it.
        /// </summary>
        public void SetParams(ItemMallData item, ScrollViewport svp)
        {
            StopAllCoroutines();
            mMallID = item.GoodsID;
            mItemID = item.ItemID;
            mItemCount = item.Count;
            mPriceType = item.PriceType;
            mPrices = item.DPrices > 0 ? item.DPrices : item.Prices;
            // Entries are reused by the table, so any icon left from an earlier SetParams is
            // destroyed first.
            IconViewStaticItem icon = 图标.GetComponentInChildren<IconViewStaticItem>();
            if (null != icon)
            {
                Destroy(icon.gameObject);
            }
            icon = SharedUIViewData.AddStaticItemIcon(mItemID, mItemCount, 图标, null, false);
            icon.滚动容器 = svp;
            icon.depth = 4;
            icon.SetData(mItemID, mItemCount, true);
            商品名.text = item.Name;
            商品简介.text = item.Desc;
            PropLuaTable.ValDesc pi = PropLuaTable.Inst[(int)mPriceType];
            if (null != pi)
            {
                货币图标.spriteName = pi.Image;
            }
            // The discount mask and current price are shown only when the effective price differs
            // from the list price and is nonzero. Example: Prices 100 and DPrices 80 show both
            // labels; DPrices 0 makes mPrices equal Prices, so they are hidden.
            if (item.Prices == mPrices || mPrices == 0)
            {
                折扣蒙板.SetActive(false);
                现价.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                折扣蒙板.SetActive(true);
                现价.transform.parent.gameObject.SetActive(true);
            }
            原价.text = item.Prices.ToString();
            现价.text = mPrices.ToString();
            免费领取倒计时.gameObject.SetActive(false);
            领取状态.SetActive(false);
            购买状态.SetActive(true);
            UpdateState();
        }

        /// <summary>
        /// Only recolours the current price; unlike ItemGottaUnit, it leaves the buttons enabled
        /// even when the item is unaffordable.
        /// </summary>
        void UpdateState()
        {
            long curMon = 0;
            switch (mPriceType)
            {
                case 货币类型.元宝:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Gold;
                    break;
                case 货币类型.铜钱:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Money;
                    break;
                case 货币类型.荣誉:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Honour;
                    break;
            }
            if (curMon < mPrices)
            {
                现价.color = Color.red;
            }
            else
            {
                现价.color = 价格原始颜色;
            }
        }

        /// <summary>
        /// Gift path: it uses the same balance check as buying but passes true as the dialog's last
        /// argument, where buying passes false.
        /// </summary>
        void OnPresent()
        {
            long curMon = 0;
            switch (mPriceType)
            {
                case 货币类型.元宝:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Gold;
                    break;
                case 货币类型.铜钱:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Money;
                    break;
                case 货币类型.荣誉:
                    curMon = LocalPlayer.Inst.ConsumeInfo.Honour;
                    break;
            }
            if (curMon < mPrices)
            {
                // If the currency row is missing, nothing is shown.
                PropLuaTable.ValDesc pi = PropLuaTable.Inst[(int)mPriceType];
                if (null != pi)
                {
                    string t = SharedShowStrings.你的 + pi.Name1 + SharedShowStrings.不足 + "，" + SharedShowStrings.无法购买物品;
                    PopupDialogView.Popup(弹框类型.确认提示, OnGoToRecharge, SharedShowStrings.购买失败.ToString(), t, new string[] { SharedShowStrings.去充值.ToString(), SharedShowStrings.关闭.ToString() });
                }
            }
            else
            {
                PopupDialogView.Popup(弹框类型.买卖物品, 物品买卖类型.商城买入, mMallID, mItemID, 999999999, mPriceType, mPrices, true);
            }
        }

        void OnBuyItem()
        {
            // In the claim state the mall id is sent straight to the server, with no balance
            // check.
            if (领取状态.activeSelf)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_GottaFreeItemMall>.Create(mMallID));
            }
            else
            {
                long curMon = 0;
                switch (mPriceType)
                {
                    case 货币类型.元宝:
                        curMon = LocalPlayer.Inst.ConsumeInfo.Gold;
                        break;
                    case 货币类型.铜钱:
                        curMon = LocalPlayer.Inst.ConsumeInfo.Money;
                        break;
                    case 货币类型.荣誉:
                        curMon = LocalPlayer.Inst.ConsumeInfo.Honour;
                        break;
                }
                if (curMon < mPrices)
                {
                    PropLuaTable.ValDesc pi = PropLuaTable.Inst[(int)mPriceType];
                    if (null != pi)
                    {
                        string t = SharedShowStrings.你的 + pi.Name1 + SharedShowStrings.不足 + "，" + SharedShowStrings.无法购买物品;
                        PopupDialogView.Popup(弹框类型.确认提示, OnGoToRecharge, SharedShowStrings.购买失败.ToString(), t, new string[] { SharedShowStrings.去充值.ToString(), SharedShowStrings.关闭.ToString() });
                    }
                }
                else
                {
                    PopupDialogView.Popup(弹框类型.买卖物品, 物品买卖类型.商城买入, mMallID, mItemID, 999999999, mPriceType, mPrices, false);
                }
            }
        }

        /// <summary>
        /// Only the first button opens the recharge view, and only while the mall view exists; the
        /// recharge view is set to return to the mall. True is returned for every button.
        /// </summary>
        bool OnGoToRecharge(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认 && null != UISingleViewFadePanel<ItemMallView>.Inst)
            {
                VIPRechargeView crv = SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面);
                crv.返回界面 = UISingleViewFadePanel<ItemMallView>.Inst;
                UISingleViewFadePanel<ItemMallView>.Inst.OnGoTo();
            }
            return true;
        }
    }

    public class ItemMallView : UISingleViewFadePanel<ItemMallView>
    {
        public Scrolling.ScrollTableView 列表;

        public UIToggle 礼包页签;

        public UIToggle 道具页签;

        public UIToggle 材料页签;

        public UILabel 元宝;

        /// <summary>
        /// Starts at max, so before any tab is chosen no tab category matches and only items that
        /// fall into the default branch are listed.
        /// </summary>
        商城商品分类 mPage = 商城商品分类.max;

        /// <summary>
        /// Keyed by GoodsID. It is filled in OnItemOpt and cleared on each refresh.
        /// </summary>
        Dictionary<int, ItemMallItem> mItemList = new Dictionary<int, ItemMallItem>();

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // The handler is subscribed before any refresh, so every row added to the table
            // reaches OnItemOpt.
            列表.OnItemOpt += OnItemOpt;
            OnUpdateGold();
            return true;
        }

        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();
            OnRefushUI();
        }

        public void OnChangePage()
        {
            // Toggle groups notify on both deselect and select; skipping the deselect makes the
            // list refresh once per tab change.
            if (!UIToggle.current.value)
            {
                return;
            }
            if (UIToggle.current == 礼包页签)
            {
                mPage = 商城商品分类.礼包;
            }
            else if (UIToggle.current == 道具页签)
            {
                mPage = 商城商品分类.道具;
            }
            else if (UIToggle.current == 材料页签)
            {
                mPage = 商城商品分类.材料;
            }
            OnRefushUI();
        }

        public void OnUpdateGold()
        {
            元宝.text = LocalPlayer.Inst.ConsumeInfo.Gold.ToString();
        }

        /// <summary>
        /// Rebuilds the table from scratch: it clears the rows and mItemList, filters
        /// SharedShopBag.ItemMallList by shop tab, and adds the matching rows.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            列表.ClearItem();
            mItemList.Clear();
            SharedShopBag itemBag = AutoSingleT<SharedShopBag>.Inst;
            List<ItemMallData> itemList = new List<ItemMallData>();
            for (int i = 0; i < itemBag.ItemMallList.Count; i++)
            {
                ItemMallData item = itemBag.ItemMallList[i];
                if (null == item)
                {
                    continue;
                }
                ShopLuaTable.ValDesc shop = ShopLuaTable.Inst[item.GoodsID];
                if (null == shop)
                {
                    continue;
                }
                switch ((商城商品分类)shop.InTab)
                {
                    case 商城商品分类.礼包:
                        if (mPage == 商城商品分类.礼包)
                            itemList.Add(item);
                        break;
                    case 商城商品分类.道具:
                        if (mPage == 商城商品分类.道具)
                            itemList.Add(item);
                        break;
                    case 商城商品分类.材料:
                        if (mPage == 商城商品分类.材料)
                            itemList.Add(item);
                        break;
                    // Items with an unknown tab are logged and listed on every page.
                    default:
                        Debug.LogError("错误的商城商品标签筛选页:" + shop.InTab);
                        itemList.Add(item);
                        break;
                }
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                ItemMallData item = itemList[i];
                // Goods found in FreeItemMallList get their timing as a second parameter, which
                // makes OnItemOpt use the countdown overload.
                if (itemBag.FreeItemMallList.ContainsKey(item.GoodsID))
                {
                    列表.AddItem(item, itemBag.FreeItemMallList[item.GoodsID]);
                }
                else
                {
                    列表.AddItem(item);
                }
            }
            return true;
        }

        void OnItemOpt(int index, Scrolling.TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case Scrolling.TableItemOpt.add:
                case Scrolling.TableItemOpt.insert:
                    if (ps.Length >= 1)
                    {
                        ItemMallData data = ps[0] as ItemMallData;
                        ItemMallItem i = item.GetComponent<ItemMallItem>();
                        if (ps.Length == 2)
                        {
                            // First is passed as the duration d and Second as the start time rt.
                            TwoData<float, float> dr = ps[1] as TwoData<float, float>;
                            i.SetParams(data, 列表.滚动视图, dr.Second, dr.First);
                        }
                        else
                        {
                            i.SetParams(data, 列表.滚动视图);
                        }
                        // Dictionary.Add throws on a GoodsID that is already present, so each
                        // shown good must appear once per refresh.
                        mItemList.Add(data.GoodsID, i);
                    }
                    break;
            }
        }

        void OnOpenRecharge()
        {
            VIPRechargeView crv = SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面);
            crv.返回界面 = this;
            OnGoTo();
        }

        /// <summary>
        /// Same as OnOpenRecharge, but the recharge view opens on its VIP page.
        /// </summary>
        void OnOpenVipInfo()
        {
            VIPRechargeView crv = SharedUIViewData.LoadUIViewRes<VIPRechargeView>(界面类型.VIP充值界面);
            crv.跳到VIP页 = true;
            crv.返回界面 = this;
            OnGoTo();
        }
    }
}
