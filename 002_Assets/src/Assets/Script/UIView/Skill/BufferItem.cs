/*
 * Fills one row of the weak-status list and runs its countdown. SetParams picks the name by the
 * player's sex (Name1 when IsMan, else Name2) and sets the description and condition texts. For a
 * clearable status, it reads the per-minute copper price for the status's level and adds a
 * UIButtonMessage so that a click calls OnFree. It then starts DoTimer, which counts down once a
 * second and reprices the clear. OnFree asks for confirmation at the current price, and DoFree
 * sends the clear request only when OK is chosen.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Popup;
using System.Collections;
using UnityEngine;

namespace Assets.Script.UIView.Skill
{
    class BufferItem : MonoBehaviour
    {
        /// <summary>
        /// 弱状态名。
        /// </summary>
        public UILabel 状态名;
        /// <summary>
        /// 显示剩余时间。
        /// </summary>
        public UILabel 倒计时;
        /// <summary>
        /// 弱状态的说明。
        /// </summary>
        public UILabel 简介;
        /// <summary>
        /// 弱状态清除的条件。
        /// </summary>
        public UILabel 条件;

        /// <summary>
        /// Whether this status can be paid off; it decides both the click handler and the pricing
        /// in DoTimer.
        /// </summary>
        bool mCanClear;
        /// <summary>
        /// Copper per remaining minute, taken from the constant table for this status's level.
        /// </summary>
        int mClearMoney;
        /// <summary>
        /// Current total clear price, kept up to date by DoTimer and quoted by OnFree.
        /// </summary>
        int mClearNeedMoney;

        public void SetParams(int buffID, PlayerBufferData data)
        {
            if (null != data)
            {
                mCanClear = data.canClear;

                BufferLuaTable.ValDesc vd = BufferLuaTable.Inst[buffID];
                if (null != vd)
                {
                    if (LocalPlayer.Inst.IsMan)
                    {
                        状态名.text = vd.Name1;
                    }
                    else
                    {
                        状态名.text = vd.Name2;
                    }
                    简介.text = vd.Desc;
                    条件.text = vd.FreeDesc;

                    if (mCanClear)
                    {
                        //计算每分钟清除要花费的铜钱。
                        条件.color = Color.green;
                        int[] temp = ConstLuaTable.Inst.IntArrayValue(ConstName.WEAK_BUFF_CLEAR_COST);
                        // The price table is indexed by the status level minus one, so a level 1
                        // status uses entry 0.
                        mClearMoney = temp[vd.key2.lv - 1];

                        条件.color = Color.green;
                        UIButtonMessage bm = gameObject.GetComponent<UIButtonMessage>();
                        if (null == bm)
                        {
                            bm = gameObject.AddComponent<UIButtonMessage>();
                        }
                        bm.target = gameObject;
                        bm.functionName = "OnFree";
                    }
                    else
                    {
                        // A status that cannot be cleared removes any click handler left on this
                        // object by an earlier clearable setup.
                        UIButtonMessage bm = gameObject.GetComponent<UIButtonMessage>();
                        Destroy(bm);
                    }
                }

                // The countdown starts whether or not the status has a table row.
                StopAllCoroutines();
                StartCoroutine(DoTimer(data.timer, data.time));
            }
        }

        IEnumerator DoTimer(float timer, float time)
        {
            // timer is the remaining seconds as of the realtime stamp time, so the elapsed time is
            // taken off; for example, timer 100 stamped at 40 and read at 70 leaves 70 seconds,
            // and anything past the end becomes 0.
            timer -= Time.realtimeSinceStartup - time;

            if (timer < 0)
            {
                timer = 0;
            }

            // Splits the seconds into whole units: for example, 3725.4 gives hour 1, min 2 and sec
            // 5, with 0.4 left in timer.
            int hour = (int)(timer / 3600);
            timer -= hour * 3600;

            int min = (int)(timer / 60);
            timer -= min * 60;

            int sec = (int)timer;

            倒计时.text = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");

            if (mCanClear)
            {
                if (sec > 0)
                {
                    // A started minute is charged in full: at 1:02:05 with 10 per minute the price
                    // is (60+2+1)*10 = 630, while at exactly 1:02:00 it is 620.
                    mClearNeedMoney = (hour * 60 + min + 1) * mClearMoney;
                }
                else
                {
                    mClearNeedMoney = (hour * 60 + min) * mClearMoney;
                }

                条件.text = SharedShowStrings.可花费.ToString() + mClearNeedMoney.ToString() + SharedShowStrings.铜钱.ToString() + SharedShowStrings.清除.ToString() + "," + SharedShowStrings.点击清除.ToString();
            }

            // Waits out only the leftover fraction (0.4 in the example above), so later one-second
            // ticks land on whole seconds.
            yield return new WaitForSeconds(timer - sec);


            // Each tick takes one second off, borrowing from minutes and hours as needed; the
            // clamp below stops the loop at zero, and a zero start skips it entirely.
            while (hour > 0 || min > 0 || sec > 0)
            {
                yield return new WaitForSeconds(1);
                sec--;

                if (sec < 0)
                {
                    sec = 59;
                    min--;
                }
                if (min < 0)
                {
                    min = 59;
                    hour--;
                }
                if (hour < 0)
                {
                    hour = 0;
                    min = 0;
                    sec = 0;
                }

                倒计时.text = hour.ToString("D2") + ":" + min.ToString("D2") + ":" + sec.ToString("D2");

                if (mCanClear)
                {
                    if (sec > 0)
                    {
                        mClearNeedMoney = (hour * 60 + min + 1) * mClearMoney;
                    }
                    else
                    {
                        mClearNeedMoney = (hour * 60 + min) * mClearMoney;
                    }

                    条件.text = SharedShowStrings.可花费.ToString() + mClearNeedMoney.ToString() + SharedShowStrings.铜钱.ToString() + SharedShowStrings.清除.ToString() + "," + SharedShowStrings.点击清除.ToString();
                }
            }
        }

        /// <summary>
        /// Invoked by name through the UIButtonMessage added in SetParams, so the method name must
        /// stay OnFree.
        /// </summary>
        private void OnFree()
        {

            PopupDialogView.Popup(弹框类型.确认提示, DoFree, SharedShowStrings.提示.ToString(), SharedShowStrings.确定要花费.ToString() + mClearNeedMoney.ToString() + SharedShowStrings.清除.ToString() + 状态名.text + SharedShowStrings.状态吗.ToString() + "?");
        }
        /// <summary>
        /// Sends the clear request only when OK is chosen; any other button just closes the dialog.
        /// </summary>
        bool DoFree(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_ClearWeakBuffer>.Create());
            }
            return true;
        }
    }
}
