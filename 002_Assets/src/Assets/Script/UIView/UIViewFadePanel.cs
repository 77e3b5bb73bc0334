/*
 * 淡入淡出的界面: 初始化后等到 CheckCanFadeIn 允许时, 根面板的透明度逐帧升到1(淡入), 关闭时逐帧降到0(淡出)
 * 再销毁自己. 淡入背景色不透明时, 界面后面垫一块该颜色的底板.
 */
using System.Collections.Generic;
using Assets.Script.UIView.Loader;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView
{
    public class UIViewFadePanel : UIBaseView
    {
        /// <summary>
        /// Its alpha decides whether InitView adds a backdrop: with an alpha of 0, none is made.
        /// </summary>
        public Color 淡入背景色 = new Color(0f, 0f, 0f, 0.5f);
        public float 淡入淡出速度 = 5f;
        /// <summary>
        /// Alpha goes from 0 to 1 at 淡入淡出速度 per second, so the default of 5 gives 1/5 = 0.2
        /// seconds.
        /// </summary>
        public float 淡入时间 { get { return 1f / 淡入淡出速度; } }   // 淡入所需的秒数
        public float 淡出时间 { get { return 1f / 淡入淡出速度; } }   // 淡出所需的秒数

        public List<UIPanel> 忽略淡入关联面板 = new List<UIPanel>();    // 不随本界面淡入淡出的子面板

        protected bool mFadeIn;
        protected bool mFadeOut;
        private bool mFadeInOvered;
        private UITexture mBackground;

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            // Starting transparent lets Update raise alpha from 0, and the null check on
            // mBackground keeps a second InitView from adding a second backdrop.
            RootPanel.alpha = 0f;
            if (淡入背景色.a > 0f && null == mBackground)
            {
                mBackground = NGUITools.AddChild<UITexture>(gameObject);
                mBackground.name = "淡入背景";
                // Depth -1 puts the backdrop under the view's widgets, and its size is the whole
                // UI viewport, so it covers what lies behind the view.
                mBackground.depth = -1;
                if (null != SingletonMBT<UIResourceManager>.Inst)
                {
                    mBackground.mainTexture = SingletonMBT<UIResourceManager>.Inst.WhiteBlockTex;
                }
                mBackground.color = 淡入背景色;
                mBackground.width = (int)NGUI2DRootPanel.UIViewPortSize.x;
                mBackground.height = (int)NGUI2DRootPanel.UIViewPortSize.y;
            }
            return true;
        }

        /// <summary>是否可以开始淡入</summary>
        protected virtual bool CheckCanFadeIn()
        {
            // By default the fade starts as soon as InitView has run. Overrides can hold it back,
            // for example until data arrives.
            return mInited;
        }

        /// <summary>开始淡入时</summary>
        protected virtual void OnEnterFadeIn()
        {
        }

        /// <summary>淡入或淡出完成时</summary>
        protected virtual void OnFadeOvered(bool fadeIn)
        {
            if (!fadeIn)
            {
                // Only the end of a fade-out destroys the object; the end of a fade-in leaves it
                // alive.
                Destroy(gameObject);
            }
        }

        /// <summary>淡入完成, 界面开始显示</summary>
        protected virtual void OnReadyShowing()
        {
        }

        /// <summary>重新淡入(如准备好后再显示的子界面)</summary>
        public virtual void FadeIn()
        {
            // A running fade-in is not restarted. Otherwise any fade-out is cancelled and
            // mFadeInOvered is cleared, so Update fades in again from the current alpha.
            if (mFadeIn)
            {
                return;
            }
            mFadeOut = false;
            mFadeInOvered = false;
            mFadeIn = true;
            OnEnterFadeIn();
        }

        /// <summary>根面板与关联的子面板一起改变透明度, 忽略的子面板除外</summary>
        private void SetFadeAlpha(float alpha)
        {
            RootPanel.alpha = alpha;
            foreach (UIPanel p in GetComponentsInChildren<UIPanel>())
            {
                // The root panel was already set above, and panels listed in 忽略淡入关联面板 keep their
                // own alpha.
                if (p != RootPanel && !忽略淡入关联面板.Contains(p))
                {
                    p.alpha = RootPanel.alpha;
                }
            }
        }

        public virtual void FadeOut()
        {
            if (mFadeOut)
            {
                return;
            }
            mFadeIn = false;
            mFadeOut = true;
            // The view counts as closed as soon as the fade-out starts, well before the object is
            // destroyed.
            mClosed = true;
        }

        public override void OnClose()
        {
            // Closing fades out instead of destroying at once; OnFadeOvered(false) destroys the
            // object when alpha reaches 0.
            FadeOut();
        }

        protected override void Start()
        {
            if (!mInited && !InitView())
            {
                Debug.LogError("界面[" + name + "]初始化失败");
            }
            mReadyShowing = true;
        }

        protected override void Update()
        {
            UpdateBefore();
            // Fade-out takes priority over fade-in. At speed 5 and 0.02 s frames, alpha falls by
            // 0.1 a frame, so it goes from 1 to 0 in ten frames.
            if (mFadeOut)
            {
                SetFadeAlpha(RootPanel.alpha - Time.deltaTime * 淡入淡出速度);
                if (RootPanel.alpha <= 0f)
                {
                    mFadeOut = false;
                    OnFadeOvered(false);
                }
            }
            else if (!mFadeInOvered)
            {
                // CheckCanFadeIn is polled every frame until it allows the start, and
                // OnEnterFadeIn runs once at that moment.
                if (!mFadeIn && CheckCanFadeIn())
                {
                    mFadeIn = true;
                    OnEnterFadeIn();
                }
                if (mFadeIn)
                {
                    SetFadeAlpha(RootPanel.alpha + Time.deltaTime * 淡入淡出速度);
                    // The test is >= because one frame's step can overshoot 1. mFadeInOvered then
                    // stops all fade-in work until FadeIn is called.
                    if (RootPanel.alpha >= 1f)
                    {
                        mFadeIn = false;
                        mFadeInOvered = true;
                        mReadyShowing = true;
                        OnFadeOvered(true);
                        OnReadyShowing();
                    }
                }
            }
            UpdateAfter();
        }
    }
}
