/*
 * Base widget shared by the item icon types. It holds the common child sprites, label and scroll
 * references, fades them together through Alpha, and builds the collider and scroll hooks through
 * CheckCollider. Subclasses fill mShowIndex and mCanClick in their SetData, and CheckCollider
 * reads mCanClick, so a click collider appears only when SetData has run first. DestroyFromParent
 * removes the GameObjects of the icons found under a given parent.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Scrolling;

namespace Assets.Script.UIView.Item
{
    public class IconViewItemBase : UIWidget
    {
        public UISprite 底板;
        public UISprite 图标;
        public UISprite 蒙版;
        public UISprite 边框;
        public UISprite[] 数值;
        public UILabel 物品名;
        public UISprite 等级不足;
        public UISprite 左上角标;
        public ScrollViewport 滚动容器;
        public ScrollCameraViewport 滚动相机;

        /// <summary>
        /// Subclasses pass this into the detail popups they open; it stays 物品操作类型.max unless a
        /// SetData overload sets it.
        /// </summary>
        public 物品操作类型 操作类型 = 物品操作类型.max;

        public short ShowIndex
        {
            get { return this.mShowIndex; }
        }

        public bool NotDrawGeometry
        {
            set
            {
                this.mNotDrawGeometry = value;
            }
        }

        /// <summary>
        /// The base ignores writes and always reads false; IconViewDynamicItem overrides it with
        /// real storage.
        /// </summary>
        public virtual bool AutoSelect
        {
            get { return false; }
            set { ; }
        }
        public virtual float Alpha
        {
            set
            {
                if (null != 底板) 底板.alpha = value;
                if (null != 图标) 图标.alpha = value;
                if (null != 蒙版) 蒙版.alpha = value;
                if (null != 边框) 边框.alpha = value;
                if (null != 等级不足) 等级不足.alpha = value;
                if (null != 左上角标) 左上角标.alpha = value;
                if (数值 != null && 数值.Length > 0)
                {
                    for (int i = 0; i < 数值.Length; i++)
                    {
                        数值[i].alpha = value;
                    }
                }
                if (null != 物品名) 物品名.alpha = value;
            }
        }

        /// <summary>
        /// Stays -1 unless a subclass SetData overload that takes an index assigns one.
        /// </summary>
        protected short mShowIndex = -1;
        protected bool mCanClick = false;

        /// <summary>
        /// A collider is built when the icon is clickable. When a scroll camera or scroll view is
        /// attached, one is built anyway so drags on the icon still reach the scroller, and 滚动相机
        /// takes precedence over 滚动容器. Each call adds a new ScrollCamera or UIDragScrollView
        /// component. Afterwards the widget size matches the collider, truncated to whole units.
        /// </summary>
        public void CheckCollider()
        {
            BoxCollider collider = null;
            if (this.mCanClick)
            {
                collider = NGUIUtil.UpdateWidgetCollider(this, true);
            }
            if (null != this.滚动相机)
            {
                ScrollCamera mScrollCamera = this.gameObject.AddComponent<ScrollCamera>();
                mScrollCamera.关联滚动相机 = this.滚动相机;
                if (null == collider)
                {
                    collider = NGUIUtil.UpdateWidgetCollider(this, true);
                }
            }
            else if (null != this.滚动容器)
            {
                UIDragScrollView drag = this.gameObject.AddComponent<UIDragScrollView>();
                drag.scrollView = this.滚动容器;
                if (null == collider)
                {
                    collider = NGUIUtil.UpdateWidgetCollider(this, true);
                }
            }
            if (null != collider)
            {
                this.width = (int)collider.size.x;
                this.height = (int)collider.size.y;
            }
        }

        /// <summary>
        /// GetComponentsInChildren also returns the parent's own IconViewItemBase and skips
        /// inactive children by default. Object.Destroy waits until the end of the frame, so the
        /// icons can still be found during the same frame.
        /// </summary>
        public static void DestroyFromParent(GameObject parent)
        {
            IconViewItemBase[] items = parent.GetComponentsInChildren<IconViewItemBase>();
            if (null != items)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (null != items[i])
                    {
                        Object.Destroy(items[i].gameObject);
                    }
                }
            }
        }
    }
}
