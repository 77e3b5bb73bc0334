/*
 * 2D界面的根: 带UIRoot和界面相机, 所有界面与弹框都挂在它下面. 按界面类型记着打开的界面,
 * 关闭(CloseUI, 淡出), 清除(ClearUI, 留下指定的)和立即销毁(ForceDestroyUI)都经过这里. 准备好(Ready...)的提示在
 * 场景载入中时留着, 载入完(CheckAutoLastUIs)再弹出.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Intro;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView
{
    public partial class NGUI2DRootPanel : SingletonMBT<NGUI2DRootPanel>
    {
        public UIRoot mUIRoot;
        public Camera mUICamera;

        /// <summary>提示信息的根(提示信息模板)</summary>
        public IntroRootTemplate IntroRoot { get; set; }

        /// <summary>
        /// Keeps one entry per type, so AddUI with a type already present replaces the reference
        /// without closing the old view.
        /// </summary>
        private readonly Dictionary<界面类型, UIBaseView> mUIViews = new Dictionary<界面类型, UIBaseView>();
        private readonly List<UIWidget> mItemIcons = new List<UIWidget>();
        /// <summary>
        /// Prompt actions waiting for the scene loading view to close; they run in the order they
        /// were added.
        /// </summary>
        private readonly List<Action> mLastUIs = new List<Action>();

        /// <summary>界面视口的尺寸(界面像素): 高为UIRoot的设计高度, 宽按屏幕宽高比</summary>
        public static Vector2 UIViewPortSize
        {
            get
            {
                // Falls back to 720 when the root or UIRoot is missing.
                float h = (null != Inst && null != Inst.mUIRoot) ? Inst.mUIRoot.manualHeight : 720f;
                // Max(1, ...) avoids division by zero. A 720 design height on a 1920x1080 screen
                // gives a width of 720*1920/1080 = 1280.
                return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
            }
        }

        /// <summary>屏幕高于界面的设计高度(高清屏), 主界面按钮需要放大</summary>
        public static bool IsHHDScreen
        {
            // With a manual height of 720, a 1080-pixel-high screen counts as high resolution and
            // a 720-pixel one does not.
            get { return Screen.height > ((null != Inst && null != Inst.mUIRoot) ? Inst.mUIRoot.manualHeight : 720); }
        }

        /// <summary>打开着(未关闭)的该类型界面, 没有则为null</summary>
        public UIBaseView this[界面类型 t]
        {
            get
            {
                UIBaseView v;
                // A closed or destroyed view is pruned from the dictionary on lookup, so callers
                // get null for it.
                if (mUIViews.TryGetValue(t, out v) && null != v && !v.IsClosed)
                {
                    return v;
                }
                mUIViews.Remove(t);
                return null;
            }
        }

        public void AddUI(界面类型 t, UIBaseView view)
        {
            mUIViews[t] = view;
        }

        /// <summary>界面上显示着的物品图标</summary>
        public List<UIWidget> ItemIcons
        {
            get
            {
                // Destroyed icons are pruned each time the list is read.
                mItemIcons.RemoveAll(i => null == i);
                return mItemIcons;
            }
        }

        public void AddItemIcon(UIWidget icon)
        {
            if (!ItemIcons.Contains(icon))
            {
                mItemIcons.Add(icon);
            }
        }

        /// <summary>关闭(淡出)这些类型的界面; 正在初始化的界面是刚打开的那个(TaskMainUIView在InitView里关掉旧的任务界面), 不关</summary>
        public void CloseUI(params 界面类型[] ts)
        {
            for (int i = 0; i < ts.Length; i++)
            {
                UIBaseView v = this[ts[i]];
                // Skipping a view that is still initializing also keeps its dictionary entry.
                if (null != v && v.Initializing)
                {
                    continue;
                }
                // The entry is removed even when no open view was found, which drops stale
                // references.
                mUIViews.Remove(ts[i]);
                if (null != v)
                {
                    v.OnClose();
                }
            }
        }

        /// <summary>关闭所有界面(留下指定类型的)与弹框</summary>
        public void ClearUI(params 界面类型[] excepts)
        {
            // Keys are copied first because CloseUI removes entries from the dictionary.
            List<界面类型> ts = new List<界面类型>(mUIViews.Keys);
            ts.RemoveAll(t => System.Array.IndexOf(excepts, t) >= 0);
            CloseUI(ts.ToArray());
            // After the views, all dialogs are closed, with no exceptions.
            PopupDialogView.CloseDialogs();
        }

        /// <summary>立即销毁该类型的界面, 不淡出</summary>
        public void ForceDestroyUI(界面类型 t)
        {
            // Goes through the indexer, so a view that is already closed and fading out is not
            // found and is left to finish.
            UIBaseView v = this[t];
            mUIViews.Remove(t);
            if (null != v)
            {
                Destroy(v.gameObject);
            }
        }
    
        /// <summary>VIP经验增加了: 准备弹出可前往查看VIP特权的提示</summary>
        public void ReadyVipExpChanged()
        {
            ReadyLastUI(() => PopupDialogView.Popup(弹框类型.确认提示, OnViewVip, SharedShowStrings.查看VIP特权.ToString(),
                SharedShowStrings.您的VIP经验已增加.ToString() + "，" + SharedShowStrings.可前往查看VIP特权.ToString()));
        }

        private bool OnViewVip(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                SharedUIViewData.LoadUIViewRes<UIBaseView>(界面类型.VIP充值界面);
            }
            return true;
        }

        private void ReadyLastUI(Action show)
        {
            // Queues the action first, then flushes the queue at once unless the scene loading
            // view is open.
            mLastUIs.Add(show);
            CheckAutoLastUIs();
        }

        /// <summary>场景载入界面开着时等着, 否则弹出准备好的提示</summary>
        public void CheckAutoLastUIs()
        {
            if (null != this[界面类型.场景Loading界面])
            {
                return;
            }
            // The queue is copied and cleared before running. An action that queues another runs
            // it through its own nested call instead of changing the list being looped over.
            Action[] uis = mLastUIs.ToArray();
            mLastUIs.Clear();
            foreach (Action show in uis)
            {
                show();
            }
        }
    }
}
