/*
 * 弹框: Popup按弹框类型的名字从界面集取出弹框预设挂到界面根(或给定的对象)下, 参数交给弹框. 同类弹框正开着时,
 * 新弹框进等待队列, 前一个关掉后依次弹出. 确认/取消/重试按钮把按钮与GetParams的参数交给回调, 回调返回true(或没有回调)时关闭.
 * 提示类弹框(错误提示, 确认提示)的参数是内容(富文本), 或标题和内容.
 */
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIView.Control;
using Assets.Script.UIView.Loader;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class PopupDialogView : UIViewFadePanel
    {
        /// <summary>
        /// The handler returns true to let the dialog close after a button press, or false to keep
        /// it open.
        /// </summary>
        public delegate bool ButtonEventHandler(弹框按钮 t, params object[] ps);

        public UILabel 标题;
        public SimpleRichText 内容;
        public UIButton 确认按钮;
        public UIButton 取消按钮;
        public UIButton 重试按钮;
        public Collider LockScreenCollider;     // 挡住界面后面点击的碰撞体
        public bool 淡入后锁定 = true;           // 淡入完成后用LockScreenCollider挡住后面的点击
        public int 倒计时;                       // 弹框显示的倒计时(秒)

        /// <summary>
        /// Stays max until DoPopup sets the real type.
        /// </summary>
        private 弹框类型 mDialogType = 弹框类型.max;
        private ButtonEventHandler mHandler;
        /// <summary>
        /// Starts empty, so a dialog given only a title and content passes no extra parameters to
        /// its callback.
        /// </summary>
        private object[] mParams = new object[0];     // 标题和内容后的参数, 按下按钮时交回给回调

        public 弹框类型 DialogType
        {
            get { return mDialogType; }
        }

        private class WaitDialog
        {
            public 弹框类型 type;
            public ButtonEventHandler handler;
            public object[] ps;
        }

        /// <summary>
        /// Every dialog created by DoPopup, in creation order. Its count sets the depth of the next
        /// dialog, and destroyed entries are pruned lazily.
        /// </summary>
        private static readonly List<PopupDialogView> mDialogs = new List<PopupDialogView>();
        /// <summary>
        /// Requests that found a same-type dialog already open, kept in arrival order. When that
        /// dialog is destroyed, the first request of its type pops up.
        /// </summary>
        private static readonly List<WaitDialog> mWaitDialogs = new List<WaitDialog>();

        public static int WaitDialogCount
        {
            get { return mWaitDialogs.Count; }
        }

        #region 弹出
        public static PopupDialogView Popup(弹框类型 t, params object[] ps)
        {
            return Popup(t, null, null, ps);
        }

        public static PopupDialogView Popup(弹框类型 t, ButtonEventHandler handler, params object[] ps)
        {
            return Popup(t, null, handler, ps);
        }

        public static PopupDialogView Popup(弹框类型 t, GameObject parent, params object[] ps)
        {
            return Popup(t, parent, null, ps);
        }

        /// <summary>弹出弹框; 挂在界面根下且同类弹框正开着时, 进等待队列并返回null</summary>
        public static PopupDialogView Popup(弹框类型 t, GameObject parent, ButtonEventHandler handler, params object[] ps)
        {
            // Only dialogs under the UI root are queued. One given a parent is created directly,
            // even next to an open dialog of the same type.
            if (null == parent && null != FindDialog(t))
            {
                mWaitDialogs.Add(new WaitDialog { type = t, handler = handler, ps = ps });
                return null;
            }
            return DoPopup(t, parent, handler, ps);
        }

        private static PopupDialogView DoPopup(弹框类型 t, GameObject parent, ButtonEventHandler handler, object[] ps)
        {
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            UIResourceManager mgr = SingletonMBT<UIResourceManager>.Inst;
            if (null == root || null == mgr)
            {
                Debug.LogError("界面未准备好, 无法弹出:" + t.ToString());
                return null;
            }
            GameObject prefab = mgr.GetUIPrefab(t.ToString());
            if (null == prefab)
            {
                return null;
            }
            // NGUITools.AddChild instantiates the prefab under the parent, or under the root when
            // no parent is given.
            GameObject go = NGUITools.AddChild(null != parent ? parent : root.gameObject, prefab);
            go.name = t.ToString();
            PopupDialogView dlg = go.GetComponent<PopupDialogView>();
            if (null == dlg)
            {
                Debug.LogError("弹框[" + t.ToString() + "]没有弹框脚本");
                Destroy(go);
                return null;
            }
            dlg.mDialogType = t;
            dlg.mHandler = handler;
            // Depth rises by 10 for each tracked dialog, so with two dialogs open the third gets
            // 1020 and draws above them.
            dlg.RootPanel.depth = 1000 + mDialogs.Count * 10;
            mDialogs.Add(dlg);
            dlg.SetParams(ps);
            return dlg;
        }

        private static PopupDialogView FindDialog(弹框类型 t)
        {
            // Destroyed dialogs are pruned before the search; closed dialogs that still exist are
            // ignored.
            mDialogs.RemoveAll(d => null == d);
            return mDialogs.Find(d => d.mDialogType == t && !d.mClosed);
        }
        #endregion

        #region 关闭
        /// <summary>关闭该类弹框; immediate时立即销毁不淡出, clearWaits时该类等待中的弹框也不再弹出</summary>
        public static void CloseDialog(弹框类型 t, bool immediate, bool clearWaits)
        {
            if (clearWaits)
            {
                // Without clearWaits, the next queued dialog of this type pops up once the closed
                // one is destroyed.
                mWaitDialogs.RemoveAll(w => w.type == t);
            }
            // Loops over a copy because closing or destroying a dialog can remove entries from the
            // list.
            foreach (PopupDialogView dlg in mDialogs.ToArray())
            {
                if (null != dlg && dlg.mDialogType == t)
                {
                    if (immediate)
                    {
                        // mClosed is set first because Destroy only takes effect at the end of the
                        // frame; until then the dialog must already count as closed.
                        dlg.mClosed = true;
                        Destroy(dlg.gameObject);
                    }
                    else
                    {
                        dlg.OnClose();
                    }
                }
            }
        }

        /// <summary>关闭所有弹框, 留下指定类型的</summary>
        public static void CloseDialogs(params 弹框类型[] excepts)
        {
            // Waiting dialogs stay queued, so they can still pop up once the dialog blocking them
            // is destroyed.
            foreach (PopupDialogView dlg in mDialogs.ToArray())
            {
                if (null != dlg && System.Array.IndexOf(excepts, dlg.mDialogType) < 0)
                {
                    dlg.OnClose();
                }
            }
        }

        public static void ClearWaitDialogs()
        {
            mWaitDialogs.Clear();
        }

        /// <summary>弹框回到界面根的层(界面相机)上</summary>
        public static void ResetDialogsCamera()
        {
            NGUI2DRootPanel root = SingletonMBT<NGUI2DRootPanel>.Inst;
            if (null == root)
            {
                return;
            }
            foreach (PopupDialogView dlg in mDialogs)
            {
                if (null == dlg)
                {
                    continue;
                }
                // The true argument includes inactive children, so every object in the dialog
                // moves to the root's layer.
                foreach (Transform t in dlg.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.layer = root.gameObject.layer;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes itself first so that FindDialog does not find it.
            mDialogs.Remove(this);
            mDialogs.RemoveAll(d => null == d);
            // If another open dialog of the same type exists, the queue keeps waiting, and that
            // dialog's own destruction pops the next one.
            if (null != FindDialog(mDialogType))
            {
                return;
            }
            WaitDialog next = mWaitDialogs.Find(w => w.type == mDialogType);
            if (null != next)
            {
                mWaitDialogs.Remove(next);
                // The queued dialog is created directly under the root, bypassing the same-type
                // check, with its original handler and parameters.
                DoPopup(next.type, null, next.handler, next.ps);
            }
        }
        #endregion

        #region 参数与按钮
        protected override void SetParam(params object[] ps)
        {
            // With one parameter it is the content; with two or more, the first two are title and
            // content. ("T", "C", 5) sets title T, content C and extra parameters {5}. A value
            // that is not a string gives null and leaves its label unchanged.
            string title = ps.Length >= 2 ? ps[0] as string : null;
            string text = ps.Length >= 1 ? ps[ps.Length >= 2 ? 1 : 0] as string : null;
            if (null != title && null != 标题)
            {
                标题.text = title;
            }
            if (null != text && null != 内容)
            {
                内容.SetText(text);
            }
            if (ps.Length > 2)
            {
                // Everything after the second parameter becomes the callback parameters; with two
                // or fewer parameters, mParams keeps its previous value.
                mParams = new List<object>(ps).GetRange(2, ps.Length - 2).ToArray();
            }
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            if (null != 确认按钮)
            {
                EventDelegate.Add(确认按钮.onClick, OnConfirm);
            }
            if (null != 取消按钮)
            {
                EventDelegate.Add(取消按钮.onClick, OnCancel);
            }
            if (null != 重试按钮)
            {
                EventDelegate.Add(重试按钮.onClick, OnRetry);
            }
            return true;
        }

        /// <summary>按下按钮t时交给回调的参数</summary>
        protected virtual object[] GetParams(弹框按钮 t)
        {
            // By default every button hands its callback the same extra parameters taken from
            // SetParam.
            return mParams;
        }

        protected void OnButton(弹框按钮 t)
        {
            // Ignores presses after closing, such as a second click during the fade-out, so the
            // handler is not called again.
            if (mClosed)
            {
                return;
            }
            // With no handler, any button closes the dialog. A handler that returns false keeps
            // the dialog open, and its buttons stay active.
            if (null == mHandler || mHandler(t, GetParams(t)))
            {
                OnClose();
            }
        }

        protected override void OnReadyShowing()
        {
            base.OnReadyShowing();
            // The collider is enabled only when both the flag is set and a collider is assigned;
            // otherwise clicks behind the dialog still go through.
            if (淡入后锁定 && null != LockScreenCollider)
            {
                LockScreenCollider.enabled = true;
            }
        }

        protected virtual void OnConfirm()
        {
            OnButton(弹框按钮.确认);
        }

        protected virtual void OnCancel()
        {
            OnButton(弹框按钮.取消);
        }

        protected virtual void OnRetry()
        {
            OnButton(弹框按钮.重试);
        }
        #endregion
    }
}
