/*
 * Draws one inlay slot of an equipment part. SetData records the slot index and part, then either
 * adds a 加密图标 sprite for a locked slot or replaces the child IconViewStaticItem with a fresh one
 * for the inlaid item, scaled to this widget's width. It finishes by placing the widget and
 * running its own CheckCollider. OnClick reports the slot index and the stored item id to
 * OnItemGridClick subscribers.
 */
using UnityEngine;
using Assets.Script.LuaSupport;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;
using Assets.Script.UIHlp;
using Scrolling;

namespace Assets.Script.UIView.Item
{
    public class InlayItemGridView : UIWidget
    {
        public delegate void GridEventHandler(int index, int itemID);

        public event GridEventHandler OnItemGridClick;

        public UISprite 底板;
        public UISprite 图标;
        public UISprite 咒语特效;
        public ScrollViewport 滚动容器;

        public int 所在槽位 = -1;
        public 装备物品类型 所属装备部件 = 装备物品类型.max;

        private int mItemID;

        /// <summary>
        /// 底板 is used without a null check, so it must be assigned; 滚动容器 decides how CheckCollider
        /// wires scrolling.
        /// </summary>
        public bool SetData(int index, 装备物品类型 et, TwoData<int, bool> inlayItem, bool notUnlock, Vector3 pos, bool canTigger, bool showName, int nameSize, float nameTopPos)
        {
			UIWidget parentWidget = this.transform.parent.GetComponent<UIWidget>();
			if (null != parentWidget)
			{
				this.depth = parentWidget.depth + 1;
			}
            this.底板.depth = this.depth;

            this.所在槽位 = index;
            this.所属装备部件 = et;
            // A null inlayItem leaves mItemID at its previous value, which OnClick still reports.
            if (null != inlayItem)
            {
                this.mItemID = inlayItem.First;
            }
            // Child scale relative to 80 units of width; a width of 120 gives 1.5.
            float scale = width / 80f;
            // The locked case wins over an inlaid item; only the sprite's width is scaled, not its
            // height.
            if (notUnlock)
            {
                图标 = SharedUIViewData.AddUISprite(this.gameObject, UI图包类型.公用图标图包1, "加密图标");
                图标.type = UIBasicSprite.Type.Sliced;
                图标.width = (int)(图标.width * scale);
                图标.depth = 底板.depth + 1;
            }
            else if (null != inlayItem)
            {
                // GetComponentInChildren returns a single icon, so only that one is destroyed, and
                // Destroy takes effect at the end of the frame.
                IconViewStaticItem tempItem = this.GetComponentInChildren<IconViewStaticItem>();
                if (null != tempItem)
                {
                    Object.Destroy(tempItem.gameObject);
                }
                tempItem = SharedUIViewData.AddStaticItemIcon(inlayItem.First, 1, this.gameObject, null, showName);
                if (null != tempItem.物品名)
                {
                    tempItem.物品名.fontSize = nameSize;
                    Vector3 pos1 = tempItem.物品名.transform.localPosition;
                    pos1.y = nameTopPos;
                    tempItem.物品名.transform.localPosition = pos1;
                }
				// SetData runs again on the new icon with clicking turned off, at its own current
				// position.
				tempItem.SetData(inlayItem.First, 1, false);
                tempItem.transform.localScale = new Vector3(scale, scale, 1);
                if (null != tempItem.图标)
                {
                    // 咒语特效 goes 11 above the higher of the icon's depth and 底板's depth; an icon at
                    // 14 over a 底板 at 10 puts it at 25.
                    int depth = 0;
                    if (tempItem.图标.depth > this.底板.depth)
                    {
                        depth = tempItem.图标.depth;
                    }
                    else
                    {
                        depth = this.底板.depth;
                    }
                    if (null != this.咒语特效)
                    {
                        this.咒语特效.depth = depth + 11;
                    }
                }
            }

            this.transform.localPosition = pos;
            this.CheckCollider(canTigger);
            return true;
        }

        /// <summary>
        /// Without 滚动容器, a ScrollCamera is always added but linked, and given a forced collider,
        /// only when a ScrollCameraUIRoot exists above. With 滚动容器, a drag view is added but no
        /// collider is forced, so a non-clickable slot gets none.
        /// </summary>
        public void CheckCollider(bool canClick)
        {
            BoxCollider collider = null;
            if (canClick)
            {
                collider = NGUIUtil.UpdateWidgetCollider(this, true);
            }
            //敏感区内可以滚动
            if (null == this.滚动容器)
            {
                ScrollCamera mScrollCamera = this.gameObject.AddComponent<ScrollCamera>();
                ScrollCameraUIRoot uirt = this.transform.GetComponentInParent<ScrollCameraUIRoot>();
                if (null != uirt)
                {
                    mScrollCamera.关联滚动相机 = uirt.滚动相机;
                    if (null == collider)
                    {
                        collider = NGUIUtil.UpdateWidgetCollider(this, true);
                    }
                }
            }
            else
            {
                UIDragScrollView drag = this.gameObject.AddComponent<UIDragScrollView>();
                drag.scrollView = this.滚动容器;
            }
            if (null != collider)
            {
                this.width = (int)collider.size.x;
                this.height = (int)collider.size.y;
            }
        }
        /// <summary>
        /// Reached through NGUI's click message on this widget's collider.
        /// </summary>
        void OnClick()
        {
            if (OnItemGridClick != null)
            {
                OnItemGridClick(this.所在槽位, this.mItemID);
            }
        }
    }
}
