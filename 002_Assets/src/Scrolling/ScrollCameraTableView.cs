/*
 * 滚动相机表格: AddItem的每组参数是一项, 每项一个从模板复制的格子, 放进滚动相机的容器里, 以
 * OnItemOpt(序号, add, 格子, 该项参数) 通知填内容. 一帧里加的项在帧末由容器排成表格, 再以
 * OnTableBuilded(格子们) 通知. 滚到某项时移动滚动相机, 让那项所在的行在最上面.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scrolling
{
    public class ScrollCameraTableView : MonoBehaviour
    {
        public delegate void ItemOptEvent(int index, TableItemOpt opt, GameObject item, params object[] ps);
        public delegate void TableEvent(List<Transform> ch);

        public event ItemOptEvent OnItemOpt;
        public event TableEvent OnTableBuilded;

        public GameObject 模板;
        public ScrollCameraViewport 滚动相机;
        public ScrollCameraUIRoot 渲染UIROOT;

        private readonly List<GameObject> mItems = new List<GameObject>();
        private bool mChanged;

        private ScrollTableContainer Container
        {
            // All cells and their layout live in the scroll camera's container, so 滚动相机 must be
            // set before any method here is used.
            get { return 滚动相机.滚动容器; }
        }

        public UIPanel TablePanel
        {
            get
            {
                // Takes a panel on the container or above it, else adds one to the container.
                // Nothing is cached, so each read searches again.
                UIPanel p = Container.GetComponentInParent<UIPanel>();
                return null != p ? p : Container.gameObject.AddComponent<UIPanel>();
            }
        }

        public bool IsEmpty
        {
            get { return mItems.Count == 0; }
        }

        void Awake()
        {
            if (null != 模板)
            {
                // The template is hidden so it never shows as a cell; AddItem activates each copy.
                模板.SetActive(false);
            }
        }

        public void AddItem(params object[] ps)
        {
            GameObject parent = Container.gameObject;
            GameObject item = null != 模板 ? NGUITools.AddChild(parent, 模板) : NGUITools.AddChild(parent);
            // The index is the number of items before this one, and it also becomes the cell's
            // name.
            int index = mItems.Count;
            item.name = index.ToString();
            item.SetActive(true);
            mItems.Add(item);
            // Layout is deferred, so many AddItem calls in one frame lead to a single Reposition
            // in LateUpdate.
            mChanged = true;
            if (null != OnItemOpt)
            {
                OnItemOpt(index, TableItemOpt.add, item, ps);
            }
        }

        public void ClearItem()
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                // Deactivating first hides the cells at once, before NGUITools.Destroy removes
                // them.
                mItems[i].SetActive(false);
                NGUITools.Destroy(mItems[i]);
            }
            mItems.Clear();
            mChanged = true;
        }

        /// <summary>滚到第index项所在的行</summary>
        public void ScrollToIndex(int index, bool anim)
        {
            // A negative index counts as 0; index 7 with 3 columns is row 2.
            int row = Mathf.Max(0, index) / Mathf.Max(1, Container.列数);
            // With a view 600 high, top is -300, and row 2 with cells 80 high scrolls to -300 -
            // 160 = -460.
            float top = -滚动相机.ViewScreenSize.y * 0.5f;
            滚动相机.Scroll(top - row * Container.格子尺寸.y, Container.Bounds.size, UIWidget.Pivot.TopLeft);
        }

        public void ResetPosWithIndex(int index, bool anim)
        {
            ScrollToIndex(index, anim);
        }

        public void ScrollFront(bool anim)
        {
            ScrollToIndex(0, anim);
        }

        public void PanelFadeSync(float alpha)
        {
            // Only the panel found by TablePanel changes, so passing a view's fade alpha makes the
            // table fade along with it.
            TablePanel.alpha = alpha;
        }

        void LateUpdate()
        {
            if (mChanged)
            {
                mChanged = false;
                // Reposition runs first, so OnTableBuilded listeners see the cells at their new
                // places.
                Container.Reposition();
                if (null != OnTableBuilded)
                {
                    OnTableBuilded(Container.Children);
                }
            }
        }
    }
}
