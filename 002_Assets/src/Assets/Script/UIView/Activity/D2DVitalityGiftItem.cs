/*
 * Places one vitality-gift marker on a progress bar and shows how far the player's vitality has
 * filled the segment leading up to it. SetParams positions the marker proportionally to its
 * threshold and works out the segment's start value from the bar sprite's width. Reward state is
 * read from SharedDay2DayInfo: a threshold can be claimed once vitality reaches it and it is not
 * yet in Rewardeds. Clicking opens an item-detail popup chosen by the gift's item type, with a
 * claim action only when claimable, and confirming sends the threshold to the server.
 */
using System;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Item;
using Assets.Script.UIView.Popup;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Script.UIView.Activity
{
    public class D2DVitalityGiftItem : MonoBehaviour
    {
        public UISprite 进度;
        public UILabel 数值;
        public GameObject 已领取;
        
        /// <summary>
        /// Vitality value at the left edge of this marker's bar sprite; the fill is measured from
        /// here up to mEndVitValue.
        /// </summary>
        private int mStartVitValue;
        private int mEndVitValue;

        private int mGiftItemID;

        #region 属性

        /// <summary>
        /// 是否可领取奖励.
        /// </summary>
        bool CanReaward
        {
            get
            {
                var vit = SharedDay2DayInfo.Inst.Vitalitys;
                List<int> rewards = new List<int>();

                if (vit.Rewardeds != null && vit.Rewardeds.Length > 0)
                {
                    rewards.AddRange(vit.Rewardeds);
                }

                // Rewardeds holds claimed threshold values, so the marker's own threshold is
                // looked up in it.
                return vit.Value >= mEndVitValue && !rewards.Contains(mEndVitValue);
            }
        }

        /// <summary>
        /// 是否已领取状态.
        /// </summary>
        bool Reawarded
        {
            get
            {
                var vit = SharedDay2DayInfo.Inst.Vitalitys;
                List<int> rewards = new List<int>();

                if (vit.Rewardeds != null && vit.Rewardeds.Length > 0)
                {
                    rewards.AddRange(vit.Rewardeds);
                }

                // Opposite of CanReaward for a reached threshold; below the threshold both are
                // false.
                return vit.Value >= mEndVitValue && rewards.Contains(mEndVitValue);
            }
        }

        #endregion

        public void SetParams(int giftID, int vitVal, int totalVal, float totalWidth)
        {
            mGiftItemID = giftID;
            mEndVitValue = vitVal;

            // Example: vitVal 50, totalVal 100, totalWidth 400 puts the marker at x = 200.
            float fVitWidth = (float) vitVal/totalVal*totalWidth;
            Vector3 pos = gameObject.transform.localPosition;
            pos.x = fVitWidth;

            fVitWidth -= 进度.width;
            // Continuing the example with a bar sprite 80 wide: 200 - 80 = 120 units, giving a
            // start value of 120 / 400 * 100 = 30.
            mStartVitValue = (int) (fVitWidth/totalWidth*totalVal);

            transform.localPosition = pos;
            数值.text = mEndVitValue.ToString();

			//设置当前活跃进度;
			int val = SharedDay2DayInfo.Inst.Vitalitys.Value;
			进度.type = UISprite.Type.Filled;
			进度.fillDirection = UISprite.FillDirection.Horizontal;
			// With start 30, end 50 and current vitality 40, the fill is (40 - 30) / (50 - 30) =
			// 0.5.
			进度.fillAmount = (float)(val - mStartVitValue) / (float)(mEndVitValue - mStartVitValue);

            已领取.SetActive(Reawarded);
        }

        public void OnClick()
        {
            bool canReward = CanReaward;
            //改活跃度完成状态为隐含状态
            if (canReward && SharedGuideList.Inst.ProcessType == GuideType.活跃度完成)
            {
                if (null != UISingleViewFadePanel<Day2DayView>.Inst)
                    UISingleViewFadePanel<Day2DayView>.Inst.OnStopGuide();
                SharedGuideList.Inst.ProcessType = GuideType.max;
            }

            // Nothing opens for a gift ID missing from the item table.
            var itemDesc = ItemLuaTable.Inst[mGiftItemID];
            if (itemDesc != null)
            {
                switch (itemDesc.ItemType)
                {
                    case 物品类型.装备:
                        // Each branch opens the same popup kind with or without the OnReaward
                        // callback and claim action, depending on canReward.
                        if (canReward)
                            PopupDialogView.Popup(弹框类型.装备物品详情, OnReaward,
                                物品操作类型.领取, BagType.max, mGiftItemID, 1, false);
                        else
                            PopupDialogView.Popup(弹框类型.装备物品详情, BagType.max, mGiftItemID, 1, false);
                        break;
                    case 物品类型.咒文:
                    case 物品类型.宝石:
                        if (canReward)
                            PopupDialogView.Popup(弹框类型.镶嵌物品详情, OnReaward,
                                物品操作类型.领取, mGiftItemID, 1);
                        else
                            PopupDialogView.Popup(弹框类型.镶嵌物品详情, mGiftItemID, 1);
                        break;
                    case 物品类型.礼包:
                        if (canReward)
                            PopupDialogView.Popup(弹框类型.礼包物品详情, OnReaward,
                                物品操作类型.领取, mGiftItemID, 1);
                        else
                            PopupDialogView.Popup(弹框类型.礼包物品详情, mGiftItemID, 1);
                        break;
                    default:
                        if (canReward)
                            PopupDialogView.Popup(弹框类型.物品详情, OnReaward,
                                物品操作类型.领取, mGiftItemID, 1);
                        else
                            PopupDialogView.Popup(弹框类型.物品详情, mGiftItemID, 1);
                        break;
                }
            }
        }

        bool OnReaward(弹框按钮 t, params object[] ps)
        {
            if(t == 弹框按钮.确认)
            {
                // Sends the threshold value, not the gift item ID, as the award key.
                TcpIPNetwork.Inst.SendMessage(
                        C2S_Msg_LockScreen<C2S_GetVitalityAward>.Create(mEndVitValue));
            }

            return true;
        }
    }
}
