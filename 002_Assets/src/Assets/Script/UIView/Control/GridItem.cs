/*
 * 布局格子: 一个控件区域; RealWidth/RealHeight 大于0时是固定尺寸, 否则由所在的 GridLayoutView 分配.
 * 尺寸改变时通知 OnSizeChanged.
 */
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    /// <summary>
    /// Fixed sizes in RealWidth and RealHeight are applied by a parent GridLayoutView.
    /// </summary>
    public class GridItem : UIWidget
    {
        public delegate void EventHandler();
        public event EventHandler OnSizeChanged;

        public int RealWidth = 0;
        public int RealHeight = 0;

        /// <summary>
        /// Starts at (-1,-1), so the first check fires OnSizeChanged for any other widget size.
        /// </summary>
        private Vector2 mLastSize = new Vector2(-1f, -1f);

        /// <summary>
        /// Compares the current width and height against the last size seen, and raises the event
        /// only when either one differs.
        /// </summary>
        protected void CheckSizeChanged()
        {
            Vector2 size = new Vector2(width, height);
            if (size != mLastSize)
            {
                mLastSize = size;
                if (null != OnSizeChanged)
                {
                    OnSizeChanged();
                }
            }
        }

        /// <summary>
        /// Virtual, so GridLayoutView can lay out its children before the size check runs.
        /// </summary>
        protected virtual void LateUpdate()
        {
            CheckSizeChanged();
        }
    }
}
