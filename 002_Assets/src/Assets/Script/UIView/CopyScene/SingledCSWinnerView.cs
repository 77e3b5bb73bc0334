/*
 * Shows the outcome of a finished single-player dungeon run, using the shared
 * SharedCopyScenesAssetsInfo state. InitView picks the title sprite and the 失败提示 hint from
 * LastIsVictory, then starts a countdown coroutine seeded with KickoutTimer. Closing the view
 * sends the leave request and then clears that shared info, so anything needed from it must be
 * read before OnClose runs.
 */
namespace Assets.Script.UIView.CopyScene
{
    using System.Runtime.CompilerServices;
    using Assets.Script;
    using Assets.Script.Network.Messages;
    using Assets.Script.Network.TcpIP;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using System.Collections;
    using UnityEngine;

    internal class SingledCSWinnerView : UISingleViewFadePanel<SingledCSWinnerView>
    {
        public SingledCSWinnerRichTextView 奖励内容;
        public UILabel 分享奖励元宝;
        public UILabel 倒计时;
        public UISprite 标题;
        public GameObject 失败提示;
        public UIButton 分享按钮;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            分享按钮.isEnabled = false;
            // KickoutTimer is in seconds. DoTimer only updates the 倒计时 label and does not close
            // the view when it reaches zero.
            StartCoroutine(this.DoTimer(AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.KickoutTimer));
            if (AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.LastIsVictory)
            {
                this.标题.spriteName = "战斗胜利文字";
                this.失败提示.SetActive(false);
            }
            else
            {
                this.标题.spriteName = "战斗失败文字";
                this.失败提示.SetActive(true);
            }
            return true;
        }

        private void OnShared()
        {
        }

        /// <summary>
        /// Shows the remaining time as mm:ss, so 75 seconds gives 01:15. Fractions are truncated
        /// for display, so 59.9 shows 00:59.
        /// </summary>
        private IEnumerator DoTimer(float timer)
        {
            int min = (int)(timer / 60f);
            int sec = (int)(timer % 60f);
            倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);

            float oneSec = 1f;
            // yield return 0 waits one frame. oneSec collects Time.deltaTime, so one whole second
            // is taken off roughly once per real second, whatever the frame rate.
            while (timer > 0f)
            {
                yield return 0;

                if (oneSec <= 0f)
                {
                    --timer;
                    min = (int)(timer / 60f);
                    sec = (int)(timer % 60f);
                    倒计时.text = string.Format("{0:D2}:{1:D2}", min, sec);

                    oneSec = 1f;
                }
                else
                {
                    oneSec -= Time.deltaTime;
                }
            }
        }
        public override void OnClose()
        {
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_NoLock<C2S_LeaveCopyScene>.Create(new object[0]));
            AutoSingleT<SharedCopyScenesAssetsInfo>.Inst.ClearInfos();

            base.OnClose();
        }
    }
}
