/*
 * 格子排版: 把直接的子格子从左到右排满自己的宽度; 固定宽度(RealWidth)的格子保持宽度, 其余格子平分剩下的宽度,
 * 高度都取自己的高度.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    public class GridLayoutView : GridItem
    {
        public int 间距 = 0;

        /// <summary>
        /// Only direct children that have a GridItem and are active take part; deeper descendants
        /// are not laid out.
        /// </summary>
        public void Reposition()
        {
            List<GridItem> items = new List<GridItem>();
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform t = transform.GetChild(i);
                GridItem item = t.GetComponent<GridItem>();
                if (null != item && t.gameObject.activeSelf)
                {
                    items.Add(item);
                }
            }
            // The width of a fixed-width item is taken as is; every other item counts toward the
            // number of flexible items.
            int fixedWidth = 0, flexCount = 0;
            foreach (GridItem item in items)
            {
                if (item.RealWidth > 0) fixedWidth += item.RealWidth;
                else flexCount++;
            }
            // Width left for flexible items after fixed widths and the gaps between items.
            // Example: width 300, 间距 10, one fixed item of 100 and two flexible ones gives
            // 300-100-20 = 180, so each flexible item gets 90.
            int space = width - fixedWidth - 间距 * Mathf.Max(0, items.Count - 1);
            // Integer division drops the remainder. If the fixed widths overflow, this becomes 0
            // rather than negative.
            int flexWidth = flexCount > 0 ? Mathf.Max(0, space / flexCount) : 0;
            // x starts at the left edge, assuming the view's centre is its local origin. Each item
            // is placed by its centre, so half its width is added.
            float x = -width * 0.5f;
            foreach (GridItem item in items)
            {
                item.width = item.RealWidth > 0 ? item.RealWidth : flexWidth;
                item.height = item.RealHeight > 0 ? item.RealHeight : height;
                item.transform.localPosition = new Vector3(x + item.width * 0.5f, 0f, 0f);
                x += item.width + 间距;
            }
        }

        /// <summary>
        /// Lays out the children every frame, then runs GridItem's own size check.
        /// </summary>
        protected override void LateUpdate()
        {
            Reposition();
            base.LateUpdate();
        }
    }
}
