/*
 * 2D界面的根: 带UIRoot和界面相机, 所有界面与弹框都挂在它下面. 按界面类型记着打开的界面,
 * 关闭(CloseUI, 淡出), 清除(ClearUI, 留下指定的)和立即销毁(ForceDestroyUI)都经过这里.
 */
using System.Collections.Generic;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Intro;
using UnityEngine;

namespace Assets.Script.UIView
{
    public class NGUI2DRootPanel : SingletonMBT<NGUI2DRootPanel>
    {
        public UIRoot mUIRoot;
        public Camera mUICamera;

        /// <summary>提示信息的根(提示信息模板)</summary>
        public IntroRootTemplate IntroRoot { get; set; }

        private readonly Dictionary<界面类型, UIBaseView> mUIViews = new Dictionary<界面类型, UIBaseView>();
        private readonly List<UIWidget> mItemIcons = new List<UIWidget>();

        /// <summary>界面视口的尺寸(界面像素): 高为UIRoot的设计高度, 宽按屏幕宽高比</summary>
        public static Vector2 UIViewPortSize
        {
            get
            {
                float h = (null != Inst && null != Inst.mUIRoot) ? Inst.mUIRoot.manualHeight : 720f;
                return new Vector2(h * Screen.width / Mathf.Max(1, Screen.height), h);
            }
        }

        /// <summary>屏幕高于界面的设计高度(高清屏), 主界面按钮需要放大</summary>
        public static bool IsHHDScreen
        {
            get { return Screen.height > ((null != Inst && null != Inst.mUIRoot) ? Inst.mUIRoot.manualHeight : 720); }
        }

        /// <summary>打开着(未关闭)的该类型界面, 没有则为null</summary>
        public UIBaseView this[界面类型 t]
        {
            get
            {
                UIBaseView v;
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

        /// <summary>关闭(淡出)这些类型的界面</summary>
        public void CloseUI(params 界面类型[] ts)
        {
            for (int i = 0; i < ts.Length; i++)
            {
                UIBaseView v = this[ts[i]];
                mUIViews.Remove(ts[i]);
                if (null != v)
                {
                    v.OnClose();
                }
            }
        }

        /// <summary>关闭所有界面, 留下指定类型的</summary>
        public void ClearUI(params 界面类型[] excepts)
        {
            List<界面类型> ts = new List<界面类型>(mUIViews.Keys);
            ts.RemoveAll(t => System.Array.IndexOf(excepts, t) >= 0);
            CloseUI(ts.ToArray());
        }

        /// <summary>立即销毁该类型的界面, 不淡出</summary>
        public void ForceDestroyUI(界面类型 t)
        {
            UIBaseView v = this[t];
            mUIViews.Remove(t);
            if (null != v)
            {
                Destroy(v.gameObject);
            }
        }
    }
}
