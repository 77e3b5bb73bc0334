/*
 * Shows the result table at the end of one of two multiplayer activity instances, with a countdown
 * and a way out. OnRefushUI compares the player's current copy scene ID with the two instance IDs
 * from the constant table. It hides the other mode's title, header and rows, and fills its own
 * rows from SharedActivityInfo. OnStartTimer runs a coroutine that counts seconds down on the
 * countdown label. Leaving goes through OnBack, which asks for confirmation until a countdown has
 * started, and then OnRealBack, which sends the leave-copy-scene message.
 */
using UnityEngine;
using System.Collections;
using Assets.Script.Network.TcpIP;
using Assets.Script.UIHlp;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Chat;
using Assets.Script.Objects.Characters;
using Assets.Script.LuaSupport.LuaDataTable;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Activity
{
    public class ActivityCSEndingView : UISingleViewFadePanel<ActivityCSEndingView>
    {
        #region inspector参数
        public UILabel 波数;

        public GameObject 天降财神标题;
        public GameObject 无尽挑战标题;
        public GameObject 天降财神表头;
        public GameObject 无尽挑战表头;
        public ActivityCSResultItem[] 天降财神列表;
        public ActivityCSResultItem[] 无尽挑战列表;

        public GameObject 倒计时父亲;
        public UILabel 倒计时;
        #endregion

        /// <summary>
        /// Set once a countdown has started; OnBack then skips the confirmation dialog.
        /// </summary>
        private bool mInTimer = false;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // The countdown stays hidden until OnStartTimer shows it.
            倒计时父亲.SetActive(false);
            OnRefushUI();
            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // Stays max when the scene matches neither ID. The switch then has no matching case
            // and the panel is left as it was, though the base refresh still runs.
            活动绑定功能类型 at = 活动绑定功能类型.max;
            int sid = LocalPlayer.Inst.InCopySceneID;
            int fs = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.FOREVER_FIGHT_INSTANCE_ID);
            int ggs = LuaDataTable.ConstLuaTable.Inst.IntValue(ConstName.GOLD_GOD_INSTANCE_ID);
            if (sid == fs)
            {
                at = 活动绑定功能类型.无尽挑战;
            }
            else if (sid == ggs)
            {
                at = 活动绑定功能类型.天降财神;
            }

            switch (at)
            {
                case 活动绑定功能类型.无尽挑战:
                    天降财神标题.SetActive(false);
                    天降财神表头.SetActive(false);
                    for (int i = 0; i < 天降财神列表.Length; ++i)
                    {
                        天降财神列表[i].gameObject.SetActive(false);
                    }

                    ActivityForeverInfo[] timer2k = SharedActivityInfo.Inst.ForeverList;
                    if (timer2k != null)
                    {
                        无尽挑战标题.SetActive(true);
                        无尽挑战表头.SetActive(true);
                        波数.transform.parent.gameObject.SetActive(true);
                        // The wave row is shown only in this mode and is hidden in the other.
                        波数.text = SharedActivityInfo.Inst.ForeverWave.ToString() + SharedShowStrings.波;
                        // One row per ranking entry: with five rows and three entries, rows 0 to 2
                        // are filled and rows 3 and 4 are hidden. Entries beyond the row count are
                        // not displayed.
                        for (int i = 0; i < 无尽挑战列表.Length; ++i)
                        {
                            if (i < timer2k.Length)
                            {
                                // Values are passed boxed, in the order
                                // ActivityCSResultItem.SetParams reads them, and their runtime
                                // types must match its casts.
                                无尽挑战列表[i].SetParams(at, timer2k[i].Name, timer2k[i].Damage, timer2k[i].Killed, timer2k[i].Exp);
                                无尽挑战列表[i].gameObject.SetActive(true);
                            }
                            else
                            {
                                无尽挑战列表[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // With no data, only this mode's rows are hidden; its title and header
                        // keep whatever state they already had.
                        for (int i = 0; i < 无尽挑战列表.Length; ++i)
                        {
                            无尽挑战列表[i].gameObject.SetActive(false);
                        }
                    }

                    break;
                case 活动绑定功能类型.天降财神:
                    无尽挑战标题.SetActive(false);
                    无尽挑战表头.SetActive(false);
                    for (int i = 0; i < 无尽挑战列表.Length; ++i)
                    {
                        无尽挑战列表[i].gameObject.SetActive(false);
                    }
                    波数.transform.parent.gameObject.SetActive(false);

                    ActivityGoldGodInfo[] timer2g = SharedActivityInfo.Inst.GoldGodList;
                    if (timer2g != null)
                    {
                        天降财神标题.SetActive(true);
                        天降财神表头.SetActive(true);
                        for (int i = 0; i < 天降财神列表.Length; ++i)
                        {
                            if (i < timer2g.Length)
                            {
                                // The fifth value is the count that the entry's indexer returns
                                // for GoldGodDropItemType.炸弹.
                                天降财神列表[i].SetParams(at, timer2g[i].Name, timer2g[i].Time, timer2g[i].Money, timer2g[i].Gold, timer2g[i][GoldGodDropItemType.炸弹]);
                                天降财神列表[i].gameObject.SetActive(true);
                            }
                            else
                            {
                                天降财神列表[i].gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 天降财神列表.Length; ++i)
                        {
                            天降财神列表[i].gameObject.SetActive(false);
                        }
                    }

                    break;
            }
            return base.OnRefushUI(ps);
        }

        public void OnStartTimer(float timer)
        {
            // Ends any earlier countdown, along with any other coroutine on this view, so only one
            // countdown runs.
            StopAllCoroutines();
            StartCoroutine(DoTimer(timer));
            mInTimer = true;
        }

        /// <summary>
        /// Shows the time as minutes and seconds, so 75 gives 01:15. It then waits frame by frame,
        /// subtracting Time.deltaTime from one_sec. Once one_sec reaches zero, the next frame takes
        /// a whole second off timer, refreshes the label and restarts one_sec at 1, dropping any
        /// overshoot. The loop ends when timer is zero or below, leaving the final text and the
        /// countdown visible.
        /// </summary>
        IEnumerator DoTimer(float timer)
        {
            int min = (int)(timer / 60);
            int sec = (int)(timer % 60);
            倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);
            倒计时父亲.SetActive(true);
            float one_sec = 1.0f;
            while (timer > 0)
            {
                yield return 0;
                if (one_sec <= 0)
                {
                    --timer;
                    min = (int)(timer / 60);
                    sec = (int)(timer % 60);
                    倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);
                    倒计时父亲.SetActive(true);
                    one_sec = 1.0f;
                }
                else
                {
                    one_sec -= Time.deltaTime;
                }
            }
        }

        #region painter
        /// <summary>
        /// Loads the chat view through SharedUIViewData.
        /// </summary>
        public void OnOpenChat()
        {
            SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
        }

        /// <summary>
        /// Without a running countdown, this asks the player to confirm leaving and passes
        /// OnRealBack as the dialog callback. Once a countdown is running, it leaves at once.
        /// </summary>
        private void OnBack()
        {
            if (!mInTimer)
            {
                PopupDialogView.Popup(弹框类型.确认提示, OnRealBack, 
                    SharedShowStrings.退出活动.ToString(), SharedShowStrings.此时退出活动.ToString() + "，" + SharedShowStrings.将无法继续获得奖励.ToString() + "，" + SharedShowStrings.确定退出吗.ToString() + "？");
            }
            else
            {
                OnRealBack(弹框按钮.确认);
            }

        }

        /// <summary>
        /// Only the 确认 button sends the leave message; any other button does nothing here.
        /// </summary>
        private bool OnRealBack(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_LeaveCopyScene>.Create());
            }

            return true;
        }
        #endregion
    }
}
