/*
 * Collects a ring stake and a declaration from the player, then asks the server to start the ring.
 * The gold and silver inputs exclude each other: OnGoldChange and OnMoneyChange each clear the
 * other input and its cached count, and each caps its own count at the configured maximum.
 * OnStartRing saves the declaration to shared user config, checks the cached counts against the
 * configured bounds, and then either shows an error popup or sends the request. SetParam publishes
 * the dialog through the static Inst, and OnClose clears it.
 */
using Assets.Script.Shared;
using Assets.Script.Tools;
using UnityEngine;
using Scrolling;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.Objects;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.PVP;

namespace Assets.Script.UIView.PVP
{
    public class RingSettingDialog : PopupDialogView
    {
        public UIInput 宣言;
        public UIInput 元宝数量;
        public UIInput 铜钱数量;
        /// <summary>
        /// Assigned in SetParam and reset to null in OnClose.
        /// </summary>
        static public RingSettingDialog Inst = null;
        protected override bool InitView()
        {
            if (!base.InitView())
                return false;
            // Restores the declaration last saved by OnStartRing. A missing or empty value leaves
            // the input's current text.
            string ringtips = SharedUserConfig.Inst["ringtips"] as string;
            if(!string.IsNullOrEmpty(ringtips))
            {
                宣言.value = ringtips;
            }
            return true;
        }
        /// <summary>
        /// Cached stake counts written by the change handlers. After either handler runs, at most
        /// one of the two is nonzero.
        /// </summary>
        private int mGoldNum;
        private int mMoneyNum;
        protected override void SetParam(params object[] ps)
        {
            Inst = this;
        }
        public void OnOpenRuleView()
        {
            PopupDialogView.Popup(弹框类型.擂台规则);
        }

        public void OnStartRing()
        {
            string tips = 宣言.value;
            // Saved before validation, so the declaration persists even when the stake is
            // rejected.
            SharedUserConfig.Inst["ringtips"] = tips;

            int minGold = ConstLuaTable.Inst.IntValue(ConstName.RING_MIN_GOLD);
            int maxGold = ConstLuaTable.Inst.IntValue(ConstName.RING_MAX_GOLD);

            int minSilver = ConstLuaTable.Inst.IntValue(ConstName.RING_MIN_SILVER);
            int maxSilver = ConstLuaTable.Inst.IntValue(ConstName.RING_MAX_SILVER);

            // Rejected only when both counts are below their minimums or both are above their
            // maximums. For example, with a minimum of 10 gold and 1000 silver, 5 gold with 0
            // silver is rejected, while 10 gold with 0 silver passes.
            if ((mGoldNum < minGold && mMoneyNum < minSilver) || (mGoldNum > maxGold && mMoneyNum > maxSilver))
            {
                PopupDialogView.Popup(弹框类型.错误提示, SharedShowStrings.你输入的擂台彩金不符合系统要求.ToString() + "，" + SharedShowStrings.请重新输入擂台彩金.ToString() + "。");
                return;
            }

            // Sent as a lock-screen message carrying both counts and the declaration. The dialog
            // itself stays open here.
            TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_RingStarted>.Create(
                mGoldNum, mMoneyNum, tips));
        }
        
        public void OnGoldChange()
        {
            int minGold = ConstLuaTable.Inst.IntValue(ConstName.RING_MIN_GOLD);
            int maxGold = ConstLuaTable.Inst.IntValue(ConstName.RING_MAX_GOLD);

            int num;
            // Reset first so that empty or unparseable text leaves no stale gold count. The silver
            // count is kept in that case.
            mGoldNum = 0;
            if (int.TryParse(元宝数量.value, out num))
            {
                // Clearing the silver input and its count keeps the two stakes exclusive.
                铜钱数量.value = string.Empty;
                mMoneyNum = 0;
                mGoldNum = num;
                // Only the maximum is enforced while typing, and the minimum is checked in
                // OnStartRing. Typing 999999 against a maximum of 5000 rewrites the input to 5000.
                if (num > maxGold)
                {
                    mGoldNum = maxGold;
                    元宝数量.value = maxGold.ToString();
                }
            }
        }

        public void OnMoneyChange()
        {
            int min = ConstLuaTable.Inst.IntValue(ConstName.RING_MIN_SILVER);
            int max = ConstLuaTable.Inst.IntValue(ConstName.RING_MAX_SILVER);

            int num;
            // Same scheme as OnGoldChange with the roles swapped: failed parsing zeroes only the
            // silver count, and success clears the gold side.
            mMoneyNum = 0;
            if (int.TryParse(铜钱数量.value, out num))
            {
                元宝数量.value = string.Empty;
                mGoldNum = 0;
                mMoneyNum = num;
                if (num > max)
                {
                    mMoneyNum = max;
                    铜钱数量.value = max.ToString();
                }
            }
        }
        public override void OnClose()
        {
            // Cleared before the base close so that no caller reaches a closing dialog through
            // Inst.
            Inst = null;
            base.OnClose();
        }
    }
}
