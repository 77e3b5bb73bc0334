/*
 * Closes the popup on a second tap that comes within 关闭等待点击时间 seconds of the first. The first tap
 * sets mTouched and starts a countdown, and the countdown clears mTouched when it runs out.
 */
using System.Collections;
using UnityEngine;
namespace Assets.Script.UIView.Popup
{
    public class TouchWaitTouchedDialog : PopupDialogView
    {
        private bool mTouched;

        public float 关闭等待点击时间 = 3f;

        private void OnTouchClose()
        {
            // Stopping by name works because the coroutine is also started by name.
            base.StopCoroutine("DoWaitTouchClose");
            if (this.mTouched)
            {
                this.OnClose();
            }
            else
            {
                this.mTouched = true;
                base.StartCoroutine("DoWaitTouchClose");
            }
        }

        private IEnumerator DoWaitTouchClose()
        {
            float timer = this.关闭等待点击时间;
            while (timer > 0f)
            {
                yield return 0;
                timer -= Time.deltaTime;
            }
            this.mTouched = false;
            yield break;
        }
    }
}
