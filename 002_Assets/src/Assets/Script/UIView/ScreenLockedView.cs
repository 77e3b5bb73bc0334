/*
 * Puts up a dimmed overlay with a spinning icon and hint text that catches touches while the game
 * waits on a connection, a message or UI loading. Each of the four lock types keeps at most one
 * live overlay in its own static field. Lock fades out the current overlay of that type and
 * registers a new one, and Unlock fades out the current one and forgets it. A new overlay fades in
 * after an optional delay. Once its timeout passes, it fades out, destroys itself and raises
 * OnTimeout.
 */
using System;
using System.Collections;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using UnityEngine;
namespace Assets.Script.UIView
{
    internal class ScreenLockedView : MonoBehaviour
    {
        public const int Depth = 20001;

        private static ScreenLockedView mMsgInst;

        private static ScreenLockedView mUIInst1;

        private static ScreenLockedView mUIInst2;

        /// <summary>
        /// Seconds to wait before the fade-in starts.
        /// </summary>
        private float mWaitStartTime;

        /// <summary>
        /// Seconds since creation, counted in Update and compared with mTimeout.
        /// </summary>
        private float mTimer;

        private UIPanel mFadePanel;

        public event ScreenLockedView.EventHandler OnTimeout;

        /// <summary>
        /// Seconds the overlay stays; replaced by the time argument of Lock.
        /// </summary>
        private float mTimeout = 15f;

        private ScreenLockedType mType = ScreenLockedType.max;

        private static ScreenLockedView mConnInst = null;

        private static string GetLockedHints(ScreenLockedType key)
        {
            switch (key)
            {
                case ScreenLockedType.conn_srv:
                    return "努力连接中。。。";
                case ScreenLockedType.recv_msg:
                    return "连接中。。。";
                case ScreenLockedType.popup_ui:
                    return "载入中。。。";
                case ScreenLockedType.loading_ui:
                    return "载入中。。。";
                default:
                    return "请稍候。。。";
            }
        }

        /// <summary>
        /// Locks with no start delay.
        /// </summary>
        public static ScreenLockedView Lock(ScreenLockedType key, float time)
        {
            return ScreenLockedView.Lock(key, 0f, time);
        }

        public static ScreenLockedView Lock(ScreenLockedType key, float waitTime, float time)
        {
            ScreenLockedView screenLockedView = null;
            // Takes the current overlay of this type out of its slot and fades it out, so repeated
            // Lock calls for one type replace overlays rather than stack them.
            switch (key)
            {
                case ScreenLockedType.conn_srv:
                    screenLockedView = ScreenLockedView.mConnInst;
                    ScreenLockedView.mConnInst = null;
                    break;
                case ScreenLockedType.recv_msg:
                    screenLockedView = ScreenLockedView.mMsgInst;
                    ScreenLockedView.mMsgInst = null;
                    break;
                case ScreenLockedType.popup_ui:
                    screenLockedView = ScreenLockedView.mUIInst1;
                    ScreenLockedView.mUIInst1 = null;
                    break;
                case ScreenLockedType.loading_ui:
                    screenLockedView = ScreenLockedView.mUIInst2;
                    ScreenLockedView.mUIInst2 = null;
                    break;
            }
            if (null != screenLockedView)
            {
                screenLockedView.StopAllCoroutines();
                screenLockedView.StartCoroutine(screenLockedView.DoFadeOut());
            }
            screenLockedView = null;
            // Without the 2D root panel nothing is created and null is returned, although an
            // earlier overlay of the type still fades out. Callers must handle null.
            if (null == SingletonMBT<NGUI2DRootPanel>.Inst)
            {
                return null;
            }
            screenLockedView = NGUITools.AddChild<ScreenLockedView>(SingletonMBT<NGUI2DRootPanel>.Inst.gameObject);
            screenLockedView.mType = key;
            screenLockedView.name = key.ToString() + "_ScreenLocked";
            screenLockedView.mTimeout = time;
            screenLockedView.mWaitStartTime = waitTime;
            // The collider and the black mask both span 2048×2048 units, so touches in that area
            // hit the overlay rather than the UI beneath it.
            BoxCollider boxCollider = NGUIUtil.UpdateWidgetCollider(screenLockedView, true);
            boxCollider.size = new Vector3(2048f, 2048f);
            // DoFadeIn puts the panel at this depth minus 2, a very high depth, so it draws above
            // ordinary panels.
            screenLockedView.StartCoroutine(screenLockedView.DoFadeIn(ScreenLockedView.GetLockedHints(key), 2100000000));
            // A type outside the four cases is created but never registered, so Unlock cannot
            // reach it and only its timeout removes it.
            switch (key)
            {
                case ScreenLockedType.conn_srv:
                    ScreenLockedView.mConnInst = screenLockedView;
                    break;
                case ScreenLockedType.recv_msg:
                    ScreenLockedView.mMsgInst = screenLockedView;
                    break;
                case ScreenLockedType.popup_ui:
                    ScreenLockedView.mUIInst1 = screenLockedView;
                    break;
                case ScreenLockedType.loading_ui:
                    ScreenLockedView.mUIInst2 = screenLockedView;
                    break;
            }
            return screenLockedView;
        }

        /// <summary>
        /// Clears the slot right away, so a Lock that follows sees an empty slot. The old overlay
        /// fades for about a second before it is destroyed.
        /// </summary>
        public static void Unlock(ScreenLockedType key)
        {
            ScreenLockedView screenLockedView = null;
            switch (key)
            {
                case ScreenLockedType.conn_srv:
                    screenLockedView = ScreenLockedView.mConnInst;
                    ScreenLockedView.mConnInst = null;
                    break;
                case ScreenLockedType.recv_msg:
                    screenLockedView = ScreenLockedView.mMsgInst;
                    ScreenLockedView.mMsgInst = null;
                    break;
                case ScreenLockedType.popup_ui:
                    screenLockedView = ScreenLockedView.mUIInst1;
                    ScreenLockedView.mUIInst1 = null;
                    break;
                case ScreenLockedType.loading_ui:
                    screenLockedView = ScreenLockedView.mUIInst2;
                    ScreenLockedView.mUIInst2 = null;
                    break;
            }
            if (null != screenLockedView)
            {
                screenLockedView.StopAllCoroutines();
                screenLockedView.StartCoroutine(screenLockedView.DoFadeOut());
            }
        }

        private IEnumerator DoFadeIn(string s, int d)
        {
            this.mFadePanel = NGUITools.AddChild<UIPanel>(base.gameObject);
            this.mFadePanel.depth = d - 2;
            this.mFadePanel.alpha = 0f;
            UITexture mask = NGUITools.AddChild<UITexture>(this.mFadePanel.gameObject);
            mask.depth = -1;
            mask.mainTexture = SingletonMBT<UIResourceManager>.Inst.WhiteBlockTex;
            // Black at 0.78 alpha dims everything behind the overlay.
            mask.color = new Color(0f, 0f, 0f, 0.78f);
            mask.width = 2048;
            mask.height = 2048;
            int spWidth = 0;
            // The conn_srv type gets a wider backdrop (400 instead of 300) and a spinner placed
            // further left (−160 instead of −110).
            ScreenLockedType a = this.mType;
            if (a == ScreenLockedType.conn_srv)
            {
                spWidth = 400;
            }
            else
            {
                spWidth = 300;
            }
            UISprite sp = SharedUIViewData.AddUISprite(this.mFadePanel.gameObject, UI图包类型.D_jiugongge, "蒙版1", null, UIBasicSprite.Type.Sliced, spWidth, 70);
            sp.depth = 0;
            sp.color = new Color(0f, 0f, 0f, 0.5f);
            sp = SharedUIViewData.AddUISprite(this.mFadePanel.gameObject, UI图包类型.UI_主界面通用, "loadinganim01", null, UIBasicSprite.Type.Sliced, 50, 50);
            sp.depth = 1;
            a = this.mType;
            if (a == ScreenLockedType.conn_srv)
            {
                sp.transform.localPosition = new Vector3(-160f, 0f, 0f);
            }
            else
            {
                sp.transform.localPosition = new Vector3(-110f, 0f, 0f);
            }
            base.StartCoroutine(this.DoRoatAnim(sp));
            UILabel lbl = SharedUIViewData.AddUILabel(this.mFadePanel.gameObject, 动态字体类型.SIMHEI, 40, Color.white);
            lbl.depth = 1;
            lbl.overflowMethod = UILabel.Overflow.ResizeFreely;
            lbl.width = 240;
            lbl.height = 40;
            lbl.text = s;
            lbl.transform.localPosition = new Vector3(50f, 0f, 0f);
            // Layer 31 is applied to the overlay and to every child created above, so the whole
            // overlay shares one layer.
            base.gameObject.layer = 31;
            Transform[] array = base.GetComponentsInChildren<Transform>();
            for (int i = 0; i < array.Length; i++)
            {
                Transform transform = array[i];
                transform.gameObject.layer = base.gameObject.layer;
            }
            yield return new WaitForSeconds(this.mWaitStartTime);
            // Alpha grows by Time.deltaTime each frame, so the fade-in takes about one second
            // before alpha is clamped to 1.
            while (this.mFadePanel.alpha < 1f)
            {
                yield return 0;
                this.mFadePanel.alpha += Time.deltaTime;
            }
            this.mFadePanel.alpha = 1f;
            // Update usually reaches the timeout first, because its timer starts at creation and
            // so includes the delay and the fade. With a 0.5 s delay and a 15 s timeout, Update
            // fires at about 15 s and stops this coroutine. This branch would otherwise fire at
            // about 16.5 s.
            yield return new WaitForSeconds(this.mTimeout);
            yield return base.StartCoroutine(this.DoFadeOut());
            if (this.OnTimeout != null)
            {
                this.OnTimeout(base.gameObject);
            }
            yield break;
        }

        private IEnumerator DoRoatAnim(UISprite sp)
        {
            while (true)
            {
                yield return 0;
                // Rotates one full turn per second, in the negative direction about the forward
                // axis, until the object is destroyed.
                sp.transform.Rotate(Vector3.forward, -Time.deltaTime * 360f);
            }
        }

        private IEnumerator DoFadeOut()
        {
            // Fades from the current alpha at one unit per second, so a fully shown overlay takes
            // about a second.
            while (this.mFadePanel.alpha > 0f)
            {
                yield return 0;
                this.mFadePanel.alpha -= Time.deltaTime;
            }
            this.mFadePanel.alpha = 0f;
            UnityEngine.Object.Destroy(base.gameObject);
            // Clears a static slot only while it still points at this overlay, so a newer overlay
            // that Lock registered in the meantime is kept. Lock and Unlock already clear the
            // slot; this covers the timeout paths.
            if (this == ScreenLockedView.mConnInst)
            {
                ScreenLockedView.mConnInst = null;
            }
            if (this == ScreenLockedView.mMsgInst)
            {
                ScreenLockedView.mMsgInst = null;
            }
            else if (this == ScreenLockedView.mUIInst1)
            {
                ScreenLockedView.mUIInst1 = null;
            }
            else if (this == ScreenLockedView.mUIInst2)
            {
                ScreenLockedView.mUIInst2 = null;
            }
            yield break;
        }

        private void Update()
        {
            // On timeout, stops the fade-in and the spinner, starts the fade-out and raises
            // OnTimeout. It then resets mTimer so the event does not fire every frame during the
            // fade.
            if (this.mTimer >= this.mTimeout)
            {
                base.StopAllCoroutines();
                base.StartCoroutine(this.DoFadeOut());
                if (this.OnTimeout != null)
                {
                    this.OnTimeout(base.gameObject);
                }
                this.mTimer = 0f;
            }
            else
            {
                this.mTimer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Signature of OnTimeout; the sender is the overlay's GameObject.
        /// </summary>
        public delegate void EventHandler(GameObject sender);
    }
}
