/*
 * Three NGUI helper behaviours, each keeping one element in step with another.
 * GridItemSizeListener pushes a grid item's size, plus an offset, into a widget, a rich text view,
 * a panel clip region and a collider whenever the grid item reports a change.
 * RichTextAutoHeightPanel sizes a widget to a rich text view's height, capped at the reported
 * maximum. ScrollBarMovingPanel copies the nearest ancestor panel's alpha every frame.
 */
using UnityEngine;

namespace Assets.Script.UIView.Control
{
    //格子大小
    public class GridItemSizeListener : MonoBehaviour
    {
        public GridItem 格子;

        public UIWidget 监听者1;
        public SimpleRichText 监听者2;
        public UIPanel 监听者3;
        public GameObject 响应区;

        public bool 监听宽度;
        public bool 监听高度;
        public Vector2 附加尺寸 = Vector2.zero;

        /// <summary>
        /// Applies the size once right away, since the event only fires on later changes.
        /// </summary>
        void Start()
        {
            格子.OnSizeChanged += OnGridSizeChanged;
            OnGridSizeChanged();
        }

        void OnDestroy()
        {
            if (null != 格子)
            {
                格子.OnSizeChanged -= OnGridSizeChanged;
            }
        }

        void OnGridSizeChanged()
        {
            if (null != 监听者1)
            {
                if (监听宽度)
                {
                    // E.g. grid width 100 with 附加尺寸.x 10 gives a width of 110.
                    监听者1.width = (int)(格子.width + 附加尺寸.x);
                }
                if (监听高度)
                {
                    监听者1.height = (int)(格子.height + 附加尺寸.y);
                }
            }
            //可不能屏蔽 因为在SimpleRichText中不是直接设置UILable大小啊
            if (null != 监听者2)
            {
                if (监听宽度)
                {
                    监听者2.视图尺寸.x = (int)(格子.width + 附加尺寸.x);
                }
                if (监听高度)
                {
                    监听者2.视图尺寸.y = (int)(格子.height + 附加尺寸.y);
                }
                // Both flags are set so the rich text recomputes its bounds and reparses for the
                // new view size.
                监听者2.重新计算边界 = true;
                监听者2.重新解析 = true;
            }
            if (null != 监听者3)
            {
                Vector4 clipReg = 监听者3.baseClipRegion;
                if (监听宽度)
                {
                    // In a clip region, z and w are width and height.
                    clipReg.z = (int)(格子.width + 附加尺寸.x);
                }
                if (监听高度)
                {
                    clipReg.w = (int)(格子.height + 附加尺寸.y);
                }
                监听者3.baseClipRegion = clipReg;
            }
            if (null != 响应区)
            {
                NGUITools.UpdateWidgetCollider(响应区);
            }
        }
    }

    // 监听富文本高度自动调整周围面板
    public class RichTextAutoHeightPanel : MonoBehaviour
    {
        public SimpleRichText 监听者;
        public UIWidget 关联面板;
        public int 附加尺寸;
        public UIWidget.Pivot 排版 = UIWidget.Pivot.Center;

        /// <summary>
        /// Height follows only later OnChangeHeight events, so nothing is applied at start; both
        /// fields must be assigned.
        /// </summary>
        void Start()
        {
            关联面板.autoResizeBoxCollider = true;
            监听者.OnChangeHeight += OnPanelHeightChanged;
        }

        void OnDestroy()
        {
            if (null != 监听者)
            {
                监听者.OnChangeHeight -= OnPanelHeightChanged;
            }
        }

        void OnPanelHeightChanged(Bounds o, Bounds n, int maxHeight)
        {
            int widgetH = Mathf.CeilToInt(n.size.y);
            if (maxHeight > 0)
            {
                // E.g. content height 120.4 rounds up to 121; with maxHeight 100 the panel gets
                // 100 plus 附加尺寸, and a maxHeight of 0 means no cap.
                关联面板.height = widgetH > maxHeight ? maxHeight + 附加尺寸 : widgetH + 附加尺寸;
            }
            else
            {
                关联面板.height = widgetH + 附加尺寸;
            }
        }
    }

    // 带透明度随着父面板改变
    public class ScrollBarMovingPanel : MonoBehaviour
    {
        public UIPanel 面板;
        UIPanel mParentPanel;

        void Start()
        {
            if (null == 面板)
            {
                面板 = GetComponent<UIPanel>();
            }
            if (null == 面板)
            {
                面板 = gameObject.AddComponent<UIPanel>();
            }
            面板.widgetsAreStatic = false;
            // Searches from the parent so that this object's own panel is not found.
            mParentPanel = null != transform.parent ? transform.parent.GetComponentInParent<UIPanel>() : null;
            if (null == mParentPanel)
            {
                // With no parent panel, the alpha stays fixed at 1.
                面板.alpha = 1;
            }
        }

        void Update()
        {
            if (null != mParentPanel)
            {
                面板.alpha = mParentPanel.alpha;
            }
        }
    }
}
