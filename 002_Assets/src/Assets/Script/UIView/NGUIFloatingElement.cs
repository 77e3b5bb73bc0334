/*
 * Lays out a row of NGUI widgets left to right, shifted so the row sits at the chosen anchor
 * around this object's origin, and counts down a lifetime after which it destroys itself and
 * raises OnDestroyed. Subclasses register widgets through AddUnit or ClearUnit, which keep a
 * running row size that UpdateLayout uses for the shift. When 即时更新 is false, those calls set a
 * flag so that Update re-runs the layout on its next frame. FixedUpdate can pin the element to a
 * scene object plus an offset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Tools;

namespace Assets.Script.UIView
{
    abstract public class NGUIFloatingElement : MonoBehaviour
    {
        public delegate void EventHandler(NGUIFloatingElement sender);
        public event EventHandler OnDestroyed;

        public float 时长 = 0f;
        public 浮动UI锚定方向 锚点 = 浮动UI锚定方向.中间;
        public 浮动UI元素类型 元素类型 = 浮动UI元素类型.max;
        public bool 即时更新 = true;
        public bool 销毁对象 = true;

        protected UIPanel mPanel;
        protected Vector3 mStartPos = Vector3.zero;

        /// <summary>
        /// Widgets in display order; the first one drawn sits at the anchor shift and each later
        /// one sits to the right of the one before it.
        /// </summary>
        List<UIWidget> mUnitList = new List<UIWidget>();
        Vector2 mElementSize = Vector2.zero;
        bool mUnitChanged = false;
        bool mDestroyNotified = false;

        Vector3 mFollowOffset = Vector3.zero;
        GameObject mFollowObj = null;
        int mFollowDir = 0;

        // property section
        public 浮动UI锚定方向 Anchor
        {
            get { return 锚点; }
            set { 锚点 = value; }
        }

        public float Timer
        {
            get { return 时长; }
            set { 时长 = value; }
        }

        public UnityEngine.Vector2 ElementSize
        {
            get { return mElementSize; }
            set { mElementSize = value; }
        }

        public GameObject FollowSceneObject
        {
            get { return mFollowObj; }
            set { mFollowObj = value; }
        }

        public Vector3 FollowOffset
        {
            get { return mFollowOffset; }
            set { mFollowOffset = value; }
        }

        public int FollowDir
        {
            get { return mFollowDir; }
            set { mFollowDir = value; }
        }

        protected virtual void Awake()
        {
            // Each element gets its own UIPanel on its own GameObject.
            mPanel = gameObject.AddComponent<UIPanel>();
        }

        // Use this for initialization
        protected virtual void Start()
        {
            mStartPos = transform.localPosition;
        }

        protected void AddUnit(UIWidget unit)
        {
            mUnitList.Add(unit);
            // The width grows by each unit's width and the height keeps the tallest unit, so
            // widths 40 and 60 with heights 20 and 30 give a size of (100, 30).
            Vector2 vS = ElementSize;
            vS.x += unit.width;
            if (unit.height > vS.y)
            {
                vS.y = unit.height;
            }
            ElementSize = vS;

            // With 即时更新 true, no flag is set here, so Update never lays the units out on its own.
            if (false == 即时更新)
            {
                mUnitChanged = true;
            }
        }

        protected void ClearUnit()
        {
            mUnitList.Clear();
            ElementSize = Vector2.zero;

            if (false == 即时更新)
            {
                mUnitChanged = true;
            }
        }

        protected void UpdateLayout()
        {
            Vector3 vS = Vector3.zero;

            switch (Anchor)
            {
                // The shift places the row's top-left corner relative to the origin, with y
                // measured upward.
                case 浮动UI锚定方向.左下: vS.y = ElementSize.y; break;
                case 浮动UI锚定方向.左: vS.y = ElementSize.y / 2; break;
                case 浮动UI锚定方向.左上: break;
                case 浮动UI锚定方向.上: vS.x = -ElementSize.x / 2; break;
                case 浮动UI锚定方向.右上: vS.x = -ElementSize.x; break;
                case 浮动UI锚定方向.右: vS.x = -ElementSize.x; vS.y = ElementSize.y / 2; break;
                case 浮动UI锚定方向.右下: vS.x = -ElementSize.x; vS.y = ElementSize.y; break;
                case 浮动UI锚定方向.下: vS.x = -ElementSize.x / 2; vS.y = ElementSize.y; break;
                // For a size of (100, 30) the shift is (-50, 15), so the first unit starts at x =
                // -50 and a 40-wide second unit starts at x = -10.
                case 浮动UI锚定方向.中间: vS.x = -ElementSize.x / 2; vS.y = ElementSize.y / 2; break;
                default: break;
            }

            for (int index = 0; index < mUnitList.Count; index++)
            {
                UIWidget unit = mUnitList[index];
                unit.transform.localPosition = vS;
                vS.x += unit.width;
            }
        }

        public void UpdateFollowDir(int dir)
        {
            if (null == mFollowObj)
            {
                return;
            }
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // A zero or negative 时长 ends the element on its next frame.
            if (时长 <= 0)
            {
                if (true == 销毁对象)
                {
                    GameObject.DestroyObject(this.gameObject);
                }
                else
                {
                    // With 销毁对象 false, only this component is removed and the GameObject and its
                    // widgets stay in the scene.
                    GameObject.DestroyObject(this);
                }
                // Raises OnDestroyed for listeners.
                OnDestroy();
                return;
            }
            else
            {
                时长 -= Time.deltaTime;
            }

            // Re-layout happens only on frames where the timer is still running.
            if (mUnitChanged)
            {
                UpdateLayout();
                mUnitChanged = false;
            }
        }

        void FixedUpdate()
        {
            if (null != mFollowObj)
            {
                Vector3 vS1 = mFollowObj.transform.position;
                vS1 += mFollowOffset;
                // The world position plus offset goes through NGUIUtil to get a position in NGUI
                // world space, and the element is moved there on every physics step.
                Vector3 vS2 = NGUIUtil.U3DWorldPos2NGUIWorldPos(vS1);
                transform.position = vS2;
            }
        }

        void OnDestroy()
        {
            if (mDestroyNotified)
            {
                return;
            }
            mDestroyNotified = true;
            if (null != OnDestroyed)
            {
                OnDestroyed(this);
            }
        }
    }
}
