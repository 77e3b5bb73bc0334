/*
 * Drives a two-page screen: a top-up page whose packages come from constant tables, and a tier
 * page listing every tier with its privileges. OnEnterFadeIn picks the first page from 跳到VIP页, and
 * OnChangePage swaps which page and which button are visible. Each scroll view calls back once per
 * added row, and again when a fill finishes. mSelectedVipLv is the shared state: the page fills
 * set it, OnVIPSelected changes it when a tier toggle is ticked, and UpdateVIPInfo reads it to
 * draw the progress bar, the tier sprites and the amount paid or still needed. mVipList maps each
 * row's toggle back to its tier and is cleared before the tier list is rebuilt.
 */
using UnityEngine;
using Scrolling;
using Assets.Script.LuaSupport.LuaDataTable;
using System.Collections.Generic;
using Assets.Script.Shared;
using Assets.Script.Objects;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using System;
using Assets.Script.UIView.Activity;

namespace Assets.Script.UIView.VIP
{
    class VIPRechargeView : UISingleViewFadePanel<VIPRechargeView>
    {
        public UIBaseView 返回界面;		// 返回的界面，如果为null，默认为MainView界面
        public bool 跳到VIP页;			// 直接跳到VIP特权页

        public ScrollTableView 滚动视图_VIP;	// VIP页滚动视图
        public ScrollTableView 滚动视图_充值;	// 充值页滚动视图

        public VIPFreedomRichView 特权内容;		// VIP特权页的VIP特权内容
        public GameObject 查看特权按钮;			// 查看特权按钮
        public GameObject 充值按钮;				// 充值按钮
        public GameObject 充值页面;				// 充值页面
        public GameObject 特权页面;				// 特权页面
        public UISlider VIP进度条;				// VIP进度条
        public UILabel VIP进度文本;				// VIP进度文本
        public UISprite 当前VIP等级;				// 当前VIP等级图片
        public UIImageLabel 充值文本;    			// 升级VIP所需的充值人民币
        public GameObject 充值后缀;
        public UISprite 下级VIP等级;				// 下级VIP等级图片
        public UIImageLabel 已充值文本;				// 玩家已充值的文本
        public GameObject 已充值后缀;

        private bool mInVipInfoPage;	// 是否在VIPInfo页面
        private byte mSelectedVipLv;	// 选择的VIP等级
        private bool mRechargeListCreated;	// 充值表是否已创建

        private Dictionary<UIToggle, byte> mVipList = new Dictionary<UIToggle, byte>();	// VIP列表的Toggle、VIP等级对应表（反向查找用）

        protected override bool InitView()
        {
            // If the base setup fails, this returns false before any scroll callbacks are hooked.
            if (!base.InitView()) return false;

            if (null != FirstRechargeView.Inst)
                FirstRechargeView.Inst.OnClose();

            // scroll view init
            滚动视图_VIP.OnItemOpt += OnVIPItemOpt;
            // OnItemOvered runs after a fill completes: the tier list uses it to scroll to the
            // selection, and the top-up list uses it to mark itself built.
            滚动视图_VIP.OnItemOvered += OnVIPListOvered;
            滚动视图_充值.OnItemOpt += OnRechargeItemOpt;
            滚动视图_充值.OnItemOvered += OnRechargeListOvered;

            return true;
        }

        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();

            if (跳到VIP页)
            {
                OnChangePage(查看特权按钮);
            }
            else
            {
                OnChangePage(充值按钮);
            }

            // The flag is one-shot, so the next open falls back to the top-up page unless a caller
            // sets it again.
            跳到VIP页 = false;
        }

        public void OnChangePage(GameObject go)
        {
            if (查看特权按钮 == go)
            {
                mInVipInfoPage = true;
                查看特权按钮.SetActive(false);
                充值页面.SetActive(false);
                特权页面.SetActive(true);
                充值按钮.SetActive(true);
                // Emptying the map makes UpdateVipInfo refill the tier list, because it only
                // refills when the map is empty.
                mVipList.Clear();
                UpdateVipInfo();
            }
            else if (充值按钮 == go)
            {
                mInVipInfoPage = false;
                充值按钮.SetActive(false);
                特权页面.SetActive(false);
                充值页面.SetActive(true);
                查看特权按钮.SetActive(true);
                // Passing false keeps an already built list, so switching pages does not recreate
                // its rows.
                UpdateRechargeList(false);
            }
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // A refresh redraws whichever page is showing, and the top-up list is always rebuilt
            // here.
            if (mInVipInfoPage)
                UpdateVipInfo();
            else
                UpdateRechargeList(true);

            return true;
        }

        private void UpdateVipInfo()
        {
            var vipInfo = VIPLuaTable.Inst;
            if (mVipList.Count <= 0)
            {
                // The first fill preselects the tier above the player's own, e.g. a tier 3 player
                // opens on tier 4.
                mSelectedVipLv = (byte)(AutoSingleT<SharedVipInfo>.Inst.VipLv + 1);
                UpdateVIPInfo(mSelectedVipLv);

                // fill scroll view
                滚动视图_VIP.ClearItem();
                // Tier keys run from 1 to Count inclusive, and a null entry gets no row.
                for (byte i = 1; i <= vipInfo.Count; ++i)
                {
                    var val = vipInfo[i];
                    if (null == val) continue;
                    // OnVIPItemOpt expects exactly these three values in this order: tier, sprite
                    // name, selected tier.
                    滚动视图_VIP.AddItem(new object[] { i, val.Image, mSelectedVipLv });
                }
            }
            else
            {
                UpdateVIPInfo(mSelectedVipLv);
            }
        }

        public void UpdateRechargeList(bool reset)
        {
            // The list is rebuilt only on first use or on reset, and mRechargeListCreated is set
            // by OnRechargeListOvered after a fill.
            if (!mRechargeListCreated || reset)
            {
                滚动视图_充值.ClearItem();

                // 先获取充值价格表
                TwoData<int, float>[] ratioArr;
                // If the price table cannot be read, this returns before the tier info is updated.
                if (!ConstLuaTable.Inst.ArrayValue2s(ConstName.RECHARGE_STEP_RATIO, out ratioArr))
                    return;

                // 再获取充值图标表
                var iconDesc = ConstLuaTable.Inst[ConstName.RECHARGE_STEP_ICON];

                // The price and icon arrays are matched by index, so each row gets its index, its
                // (amount, ratio) pair and its icon name.
                for (byte i = 0; i < ratioArr.Length; ++i)
                    滚动视图_充值.AddItem(new object[] { i, ratioArr[i], iconDesc.values[i] });
            }

            // The top-up page shows progress for the player's current tier, while the tier page
            // starts one tier above it.
            mSelectedVipLv = AutoSingleT<SharedVipInfo>.Inst.VipLv;
            UpdateVIPInfo(mSelectedVipLv);
        }

        private void OnVIPItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (null == ps || ps.Length != 3)			// 第一个参数为VIP等级，第二个参数为要下载的图片名称，第三个参数为选中的VIP等级
                            return;

                        var vipLv = (byte)ps[0];
                        var imgName = ps[1] as string;
                        var selectedVip = (byte)ps[2];
                        var imgTrans = item.transform.Find("image");
                        if (null != imgTrans)
                        {
                            var sprite = imgTrans.GetComponent<UISprite>();
                            sprite.spriteName = imgName;
                            sprite.MakePixelPerfect();
                        }

                        var toggle = item.GetComponent<UIToggle>();
                        // This map lets OnVIPSelected turn a clicked toggle back into its tier.
                        mVipList.Add(toggle, vipLv);
                        // A row is ticked when it matches the selected tier, and a selection of 0
                        // ticks tier 1 instead.
                        if (selectedVip == vipLv || (selectedVip <= 0 && vipLv == 1))
                            toggle.value = true;
                        break;
                    }
            }
        }

        private void OnVIPListOvered(bool changed, ref bool resetScrollPos)
        {
            // This brings the selected tier's row, at index tier minus one, into view once the
            // rows exist.
            if (mSelectedVipLv > 0)
                滚动视图_VIP.ScrollToIndex(mSelectedVipLv - 1, false);
        }

        private void OnRechargeItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (null == ps || ps.Length != 3)			// 第一个参数为充值列表序号，第二个参数为（充值额度,比率），第三个参数为图片名称
                            return;

                        var id = (byte)ps[0];
                        var data = ps[1] as TwoData<int, float>;
                        var iconName = ps[2] as string;
                        var rechargeItem = item.GetComponent<VIPRechargeItem>();
                        var num = data.First;
                        rechargeItem.SetParams(id, num, data.Second, iconName);
                    }
                    break;
            }
        }

        private void OnRechargeListOvered(bool changed, ref bool resetScrollPos)
        {
            // Only a fill that changed the rows marks the list as created.
            if (changed)
                mRechargeListCreated = true;
        }

        public void OnVIPSelected()
        {
            // UIToggle.current is the toggle whose state just changed, so switch-off events are
            // ignored here.
            if (!UIToggle.current.value)
                return;

            // Toggles that are not in mVipList are ignored.
            if (mVipList.ContainsKey(UIToggle.current))
            {
                mSelectedVipLv = mVipList[UIToggle.current];
                UpdateVIPInfo(mSelectedVipLv);
                UpdateFreedom(mSelectedVipLv);
            }
        }

        private void UpdateVIPInfo(byte lv)
        {
            var VIPTable = VIPLuaTable.Inst;
            var vipInfo = AutoSingleT<SharedVipInfo>.Inst;
            // Tier 0 has no table row, so it is shown with tier 1's data.
            byte selectedVipLv = 1;		// VIP0对应图片
            if (mSelectedVipLv > 0)
                selectedVipLv = mSelectedVipLv;

            // 当前VIP数据
            var vipVal = VIPTable[selectedVipLv];
            // When the selected tier has no table entry, this steps down until one exists and
            // stores that tier back into mSelectedVipLv.
            while (null == vipVal)
            {
                vipVal = VIPTable[--selectedVipLv];
                mSelectedVipLv = selectedVipLv;
            }

            int curExp = vipInfo.VipExp;
            int lvUpExp = vipVal.NextNeedExp;
            // A tier already passed shows a full bar, e.g. a tier 5 player viewing tier 3 sees
            // need/need.
            if (selectedVipLv < vipInfo.VipLv) curExp = lvUpExp;

            // VIP进度
            VIP进度文本.text = curExp.ToString() + "/" + lvUpExp.ToString();
            VIP进度条.value = (float)curExp / lvUpExp;

            // VIP等级图片
            var rmbToGoldRatio = ConstLuaTable.Inst.IntValue(ConstName.RMB_2_GOLD_RATIO);
            // The cast truncates the converted amount, e.g. 2505 with a ratio of 10 gives 250.
            int rmb = (int)(vipInfo.RechargedNum / rmbToGoldRatio);
            if (vipInfo.VipLv > 0)
                当前VIP等级.spriteName = SharedVipInfo.GetVipImageName(vipInfo.VipLv);
            else
                当前VIP等级.spriteName = SharedVipInfo.VIP0Yellow;
            当前VIP等级.MakePixelPerfect();

            // Reached tiers show the amount already paid, and other tiers show the amount still
            // needed along with the target tier's sprite.
            if (selectedVipLv <= vipInfo.VipLv && lvUpExp <= curExp)
            {
                充值文本.transform.parent.gameObject.SetActive(false);
                已充值文本.Text = rmb.ToString();
                已充值文本.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                已充值文本.transform.parent.gameObject.SetActive(false);
                // Beyond the last table tier, no next-tier sprite is shown.
                if (selectedVipLv > VIPTable.Count)
                {
                    下级VIP等级.gameObject.SetActive(false);
                }
                else
                {
                    下级VIP等级.gameObject.SetActive(true);
                    下级VIP等级.spriteName = SharedVipInfo.GetVipImageName(selectedVipLv);
                    下级VIP等级.MakePixelPerfect();
                }
                // Here the remaining exp is converted the same way, e.g. a need of 1000 with 400
                // held and a ratio of 10 gives 60.
                int needRmb = (int)((lvUpExp - curExp) / rmbToGoldRatio);
                充值文本.Text = needRmb.ToString();
                充值文本.transform.parent.gameObject.SetActive(true);
            }
        }

        private void UpdateFreedom(byte lv)
        {
            // The privilege panel scrolls back to its start before new content is set.
            var scrollView = 特权内容.GetComponentInParent<ScrollViewport>();
            if (null != scrollView)
                scrollView.ResetPosition();		// reset scroll view's position

            var vipData = VIPLuaTable.Inst[lv];
            if (null != vipData)
            {
                特权内容.VIP等级 = lv;
                // Tier 1's gift comes from the first-recharge gift list indexed by the player's
                // job, while other tiers read the item from their tier row by job type.
                if (lv == 1)
                {
                    var giftIDArr = ConstLuaTable.Inst.IntArrayValue(ConstName.FIRST_RECHARGE_GIFT_ID);
                    特权内容.物品ID = giftIDArr[LocalPlayer.Inst.Job];
                }
                else
                {
                    特权内容.物品ID = vipData[(职业类型)LocalPlayer.Inst.Job];
                }
            }
        }

        public override void OnClose()
        {
            // The caller view is returned to once and then cleared, so a later close does not
            // return to it again.
            if (null != 返回界面)
            {
                返回界面.OnGoBack();
                返回界面 = null;
            }
            base.OnClose();
        }
    }
}
