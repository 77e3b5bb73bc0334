/*
 * Shows one day of a daily-login reward row: its day label, up to as many reward icons as there
 * are slots, and a claim button whose state depends on whether the day can be claimed, was already
 * claimed, or is not reached yet. Pressing the button first notifies listeners through
 * OnItemReward, then asks the server for that day's award.
 */
using System;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Item;
using Assets.Script.UIHlp;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;

namespace Assets.Script.UIView.Activity
{
    public class D2DLoginItem : MonoBehaviour
    {
        public UnityEngine.GameObject[] 奖励物品;
        public UILabel 天数;
        public UIButton 领取按钮;
        public GameObject 已领取;

        public delegate void EventHandler();
        public event EventHandler OnItemReward;

        /// <summary>
        /// Stored as a byte, so only the low 8 bits of the day passed to SetParams are kept and
        /// sent back in OnGetAward.
        /// </summary>
        private byte mDay;

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="day"></param>
        /// <param name="loginDay"></param>
        /// <param name="awards"></param>
        /// <param name="canReward"></param>
        /// <param name="svp">绑定的滚动项，用来识别点击</param>
        public void SetParams(int day, int loginDay, TwoData<int, byte>[] awards, bool canReward, ScrollViewport svp)
        {
            mDay = (byte) day;

            // 1 可领取状态.
            if (canReward)
            {
                this.已领取.SetActive(false);
                this.领取按钮.gameObject.SetActive(true);
                this.领取按钮.isEnabled = true;
            }
            // 2 登录天数已达到该日期, 是已领取状态.
            else if (loginDay >= day)
            {
                this.领取按钮.gameObject.SetActive(false);
                this.已领取.SetActive(true);
            }
            // 3 尚未到达该日期, 是不可领状态.
            else
            {
                this.已领取.SetActive(false);
                this.领取按钮.gameObject.SetActive(true);
                this.领取按钮.isEnabled = false;
            }
            
            this.天数.text = day + SharedShowStrings.天.ToString();

            StopAllCoroutines();
            DoAddItemIcon(awards, svp);
        }

        void DoAddItemIcon(TwoData<int, byte>[] awards, ScrollViewport svp)
        {
            // Each slot first loses any icon from an earlier call, so reusing the row does not
            // stack icons.
            for (var i = 0; i < 奖励物品.Length; ++i)
            {
                var icon = 奖励物品[i].GetComponentInChildren<IconViewStaticItem>();
                if (null != icon)
                {
                    Destroy(icon.gameObject);
                }

                // Slots beyond the award count are hidden, awards beyond the slot count are
                // ignored, and a null array hides every slot.
                if (awards != null && i < awards.Length)
                {
                    奖励物品[i].SetActive(true);
                    icon = SharedUIViewData.AddStaticItemIcon(awards[i].First, awards[i].Second, 奖励物品[i], null, true);
                    icon.depth = 2;
                    // Links the icon to the scroll viewport, which the parameter doc says is used
                    // to recognise clicks.
                    icon.滚动容器 = svp;
                    icon.SetData(
                        awards[i].First, awards[i].Second, true);
                }
                else
                {
                    奖励物品[i].SetActive(false);
                }
            }
        }

        public void OnGetAward()
        {
            if (OnItemReward != null)
            {
                OnItemReward();
            }
            
            TcpIPNetwork.Inst.SendMessage(
                C2S_Msg_LockScreen<C2S_GetD2DLoginAward>.Create((int)mDay));
        }
    }
}
