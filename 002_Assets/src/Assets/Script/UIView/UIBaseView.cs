/*
 * 界面的基类: 载入后先收参数(SetParam), 开始时初始化(InitView), 每帧 UpdateBefore/UpdateAfter,
 * 关闭(OnClose)时销毁自己; 销毁时 DestroyImpl 并通知 OnDestroyed.
 */
using UnityEngine;

namespace Assets.Script.UIView
{
    public class UIBaseView : MonoBehaviour
    {
        /// <summary>
        /// Handlers receive the view itself, so one handler can serve several views.
        /// </summary>
        public delegate void EventHandler(UIBaseView sender);
        public event EventHandler OnDestroyed;

        /// <summary>
        /// InitView sets mInited, and Start calls InitView only while it is false, so a view that
        /// was initialized early is not initialized twice.
        /// </summary>
        protected bool mInited;
        protected bool mReadyShowing;
        protected bool mClosed;

        /// <summary>已关闭(正在淡出或已销毁)</summary>
        public bool IsClosed
        {
            get { return mClosed; }
        }

        /// <summary>正在初始化(InitView中)</summary>
        public bool Initializing
        {
            // True only between InitView setting mInited and Start, or a fade-in, setting
            // mReadyShowing.
            get { return mInited && !mReadyShowing; }
        }

        private UIPanel mRootPanel;
        public UIPanel RootPanel
        {
            get
            {
                if (null == mRootPanel)
                {
                    // Uses the panel already on the object, else adds one, and caches it so later
                    // reads add no second component.
                    mRootPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>();
                }
                return mRootPanel;
            }
        }

        /// <summary>界面的参数, 在InitView之前给出</summary>
        protected virtual void SetParam(params object[] ps)
        {
        }

        internal void SetParams(object[] ps)
        {
            // A null array becomes an empty one, so overrides of SetParam can read ps.Length with
            // no null check.
            SetParam(ps ?? new object[0]);
        }

        protected virtual bool InitView()
        {
            mInited = true;
            return true;
        }

        public virtual bool OnRefushUI(params object[] ps)
        {
            return true;
        }

        /// <summary>从别的界面返回到本界面</summary>
        public virtual void OnGoBack()
        {
            gameObject.SetActive(true);
        }

        /// <summary>转到别的界面, 本界面先隐藏, 等返回时(OnGoBack)再显示</summary>
        public virtual void OnGoTo()
        {
            gameObject.SetActive(false);
        }

        public virtual void OnClose()
        {
            // The flag makes a second close do nothing, so Destroy is requested once per view.
            if (mClosed)
            {
                return;
            }
            mClosed = true;
            Destroy(gameObject);
        }

        protected virtual void Start()
        {
            // A false result from InitView is only logged; the view is still marked as ready
            // showing.
            if (!mInited && !InitView())
            {
                Debug.LogError("界面[" + name + "]初始化失败");
            }
            mReadyShowing = true;
        }

        protected virtual void Update()
        {
            UpdateBefore();
            UpdateAfter();
        }

        protected virtual void UpdateBefore()
        {
        }

        protected virtual void UpdateAfter()
        {
        }

        protected virtual void DestroyImpl()
        {
        }

        protected virtual void OnDestroy()
        {
            // DestroyImpl runs before OnDestroyed listeners are told, so a subclass's own cleanup
            // is done by the time they react.
            DestroyImpl();
            if (null != OnDestroyed)
            {
                OnDestroyed(this);
            }
        }
    }
}
