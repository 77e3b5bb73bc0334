/*
 * One top-up option. SetParams turns a price into gold amounts using constant ratios, fills the
 * labels and the icon, and remembers the index and amounts. OnRecharge copies these values into
 * shared static fields and sends a pay-order request wrapped in C2S_Msg_LockScreen. All items
 * share these statics, so they hold the values of the option clicked last.
 */
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.UIView.Control;
using UnityEngine;

namespace Assets.Script.UIView.VIP
{
    internal class VIPRechargeItem : MonoBehaviour
    {
        public UIImageLabel 首冲所获;
        public UILabel 元宝数量;
        public UILabel 需要人民币;
        public UISprite 元宝图标;

        private byte mIndex;
        private int mNeedRMB;
        private int mGoldCount;

        public void SetParams(byte idx, int rmb, float scale, string icon)
        {
            // Example: with rmb 6, a ratio of 10 and a scale of 1.5, glodCount is 60 and firstNum
            // is ceil(90) = 90; a first-purchase ratio of 2 gives firstGold = 180 - 90 = 90.
            int glodCount = rmb * LuaSupport.LuaDataTable.ConstLuaTable.Inst.IntValue(LuaSupport.LuaDataTable.ConstName.RMB_2_GOLD_RATIO);//基准val 对应税率为1
            int firstNum = Mathf.CeilToInt(glodCount * scale);//实际倍率val
            int firstGold = firstNum * LuaSupport.LuaDataTable.ConstLuaTable.Inst.IntValue(LuaSupport.LuaDataTable.ConstName.FIRST_RMB_2_GOLD_RATIO) - firstNum;//首冲val
            mIndex = idx;
            mNeedRMB = rmb;
            mGoldCount = firstNum;
            // The first-purchase row is hidden once any recharge has been recorded.
            if (AutoSingleT<SharedVipInfo>.Inst.RechargedNum > 0)
            {
                首冲所获.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                首冲所获.transform.parent.gameObject.SetActive(true);
                首冲所获.Text = firstGold.ToString();
            }

            firstNum -= glodCount;
            // A scale of 1 leaves no bonus and shows one centered number; otherwise the label is
            // left-aligned with x reset to 0 and shows two lines, for example 60 and then 送30.
            if (firstNum == 0)
            {
                元宝数量.pivot = UIWidget.Pivot.Center;
                元宝数量.text = glodCount.ToString();
            }
            else
            {
                元宝数量.pivot = UIWidget.Pivot.Left;
                元宝数量.text = glodCount.ToString() + "\n" + SharedShowStrings.送 + firstNum.ToString();
                Vector3 pos = 元宝数量.transform.localPosition;
                pos.x = 0;
                元宝数量.transform.localPosition = pos;
            }

            需要人民币.text = SharedShowStrings.仅需 + rmb.ToString() + SharedShowStrings.元;

            元宝图标.spriteName = icon;
            // This resizes the sprite to its native size after the swap.
            元宝图标.MakePixelPerfect();
        }

        /// <summary>
        /// This stays -1 until an option is clicked.
        /// </summary>
        public static int WaitPayOrderNumberIndex = -1;
        public static int WaitPayOrderNumberNeedMoney;
        public static int WaitPayOrderNumberGoldCount;

        private void OnRecharge()
        {
            WaitPayOrderNumberIndex = mIndex;
            WaitPayOrderNumberNeedMoney = mNeedRMB;
            WaitPayOrderNumberGoldCount = mGoldCount;

            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GetPayOrderNumber>.Create());
        }
    }
}
