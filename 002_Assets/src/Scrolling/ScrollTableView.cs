/*
 * 滚动列表: AddItem的每组参数是一项, 只为看得见的项建行(滚动视图高度能放下的行数再多一行). 行从模板复制,
 * 一行显示一项时以 OnItemOpt(序号, add, 行, 该项参数) 通知填内容; 滚动后看不见的行拿去显示新露出的项(行复用).
 * 一帧里加的项加完后以 OnItemOvered 通知, 回调可要求回到开头.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scrolling
{
    public class ScrollTableView : MonoBehaviour
    {
        public delegate void ItemOptEvent(int index, TableItemOpt opt, GameObject item, params object[] ps);
        public delegate void OveredEvent(bool changed, ref bool resetScrollPos);

        public event ItemOptEvent OnItemOpt;
        public event OveredEvent OnItemOvered;

        public GameObject 单元模板;
        public ScrollViewport 滚动视图;
        /// <summary>放行的表格, 没有时行放在本对象下</summary>
        public ScrollTable 表格;
        public Vector2 元素尺寸 = new Vector2(100f, 50f);
        public int 列数 = 1;

        /// <summary>
        /// Each entry is one item's parameters; rows exist only for visible items, so this list can
        /// be much longer than mRows.
        /// </summary>
        private readonly List<object[]> mItems = new List<object[]>();
        private readonly List<GameObject> mRows = new List<GameObject>();
        /// <summary>
        /// mRowIndex[r] is the item that row r shows, or -1 while the row is free. It is kept the
        /// same length as mRows.
        /// </summary>
        private readonly List<int> mRowIndex = new List<int>();
        /// <summary>
        /// Index of the first visible item; Bind always sets it to a whole line's start, a multiple
        /// of Cols.
        /// </summary>
        private int mFirst;
        private bool mChanged;

        public UIPanel TablePanel
        {
            get { return Viewport.panel; }
        }

        private ScrollViewport Viewport
        {
            get
            {
                if (null == 滚动视图)
                {
                    // Searches up the tree for a viewport, adds one here when none is found, and
                    // keeps the result in 滚动视图.
                    滚动视图 = GetComponentInParent<ScrollViewport>() ?? gameObject.AddComponent<ScrollViewport>();
                }
                return 滚动视图;
            }
        }

        public int Count
        {
            get { return mItems.Count; }
        }

        public bool IsEmpty
        {
            get { return mItems.Count == 0; }
        }

        /// <summary>开头看得见的那项</summary>
        public int ScrollOnIndex
        {
            get { return mFirst; }
        }

        public bool CanScrollFront
        {
            get { return mFirst > 0; }
        }

        public bool CanScrollBack
        {
            // With 10 items, 2 columns, 3 visible lines and mFirst 4, 4 + 6 is not below 10, so
            // the result is false.
            get { return mFirst + VisibleLines * Cols < mItems.Count; }
        }

        /// <summary>正显示着的行</summary>
        public List<GameObject> Rows
        {
            get { return mRows; }
        }

        private int Cols
        {
            get { return Mathf.Max(1, 列数); }
        }

        private int VisibleLines
        {
            // The count of whole lines that fit in the panel, at least 1; a panel 230 high with
            // cells 50 high gives 4.
            get { return Mathf.Max(1, Mathf.FloorToInt(Viewport.panel.height / Mathf.Max(1f, 元素尺寸.y))); }
        }

        void Awake()
        {
            if (null != 单元模板)
            {
                // Hidden so the template itself never shows; every row is a copy of it.
                单元模板.SetActive(false);
            }
        }

        public void AddItem(params object[] ps)
        {
            mItems.Add(ps);
            mChanged = true;
            // The content size is updated first, so Bind sees the new line count and the
            // viewport's re-clamped offset.
            UpdateContent();
            Bind();
        }

        public void ClearItem()
        {
            mItems.Clear();
            mFirst = 0;
            mChanged = true;
            UpdateContent();
            // Done after the size update, so the view is back at offset 0 before Bind hands out
            // rows.
            Viewport.ResetPosition();
            Bind();
        }

        /// <summary>销毁空闲(没在显示项)的行, 换了单元模板后新行用新模板</summary>
        public void ClearFreeedList()
        {
            for (int r = mRows.Count - 1; r >= 0; r--)
            {
                // Only free rows marked -1 are removed, and both lists lose the same index so they
                // stay aligned.
                if (mRowIndex[r] < 0)
                {
                    mRows[r].transform.parent = null;
                    Destroy(mRows[r]);
                    mRows.RemoveAt(r);
                    mRowIndex.RemoveAt(r);
                }
            }
        }

        public void ResetPosWithIndex(int index)
        {
            ScrollToIndex(index, false);
        }

        public void ScrollFront(bool anim)
        {
            ScrollToIndex(0, anim);
        }

        /// <summary>滚到第index项所在的行</summary>
        public void ScrollToIndex(int index, bool anim)
        {
            // Scroll negates pos, so the view lands index/Cols lines down, clamped to the content;
            // Bind then gives rows to the items there.
            Viewport.Scroll(-(index / Cols) * 元素尺寸.y, new Vector3(Cols * 元素尺寸.x, Lines * 元素尺寸.y), UIWidget.Pivot.TopLeft);
            Bind();
        }

        private int Lines
        {
            // Rounds up: 7 items in 3 columns need 3 lines.
            get { return (mItems.Count + Cols - 1) / Cols; }
        }

        private void UpdateContent()
        {
            Viewport.ContentSize = new Vector2(Cols * 元素尺寸.x, Lines * 元素尺寸.y);
        }

        /// <summary>按滚动视图的偏移让行显示看得见的项</summary>
        private void Bind()
        {
            mFirst = Mathf.Clamp(Mathf.FloorToInt(Viewport.Offset.y / Mathf.Max(1f, 元素尺寸.y)), 0, Mathf.Max(0, Lines - 1)) * Cols;
            // Asks for one line more than fits, since a scrolled view shows part of an extra line,
            // but never more rows than the items that remain.
            int need = Mathf.Min(mItems.Count - mFirst, (VisibleLines + 1) * Cols);
            // Rows are only added here, never destroyed, so the pool grows to the largest need
            // seen so far.
            while (mRows.Count < need)
            {
                GameObject parent = null != 表格 ? 表格.gameObject : gameObject;
                GameObject row = null != 单元模板 ? NGUITools.AddChild(parent, 单元模板) : NGUITools.AddChild(parent);
                mRows.Add(row);
                mRowIndex.Add(-1);
            }
            // 仍在显示范围内的行留着, 其余的行拿去显示新露出的项
            List<int> free = new List<int>();
            bool[] shown = new bool[Mathf.Max(0, need)];
            for (int r = 0; r < mRows.Count; r++)
            {
                int i = mRowIndex[r];
                // A row whose item is still in range keeps it, so OnItemOpt is not called again
                // for it.
                if (i >= mFirst && i < mFirst + need && i < mItems.Count)
                {
                    shown[i - mFirst] = true;
                }
                else
                {
                    free.Add(r);
                }
            }
            for (int k = 0; k < need; k++)
            {
                if (shown[k])
                {
                    continue;
                }
                // Each visible item without a row takes the first free row.
                int r = free[0];
                free.RemoveAt(0);
                ShowRow(r, mFirst + k);
            }
            foreach (int r in free)
            {
                // Leftover rows are marked free and hidden, not destroyed, so they can be reused.
                mRowIndex[r] = -1;
                mRows[r].SetActive(false);
            }
        }

        private bool mUnfilled;

        private void ShowRow(int r, int index)
        {
            GameObject row = mRows[r];
            mRowIndex[r] = index;
            row.SetActive(true);
            row.name = index.ToString();
            // The column comes from index mod Cols and the line from index div Cols: index 5 with
            // 2 columns and 100x50 cells sits at (100, -100).
            float x = (index % Cols) * 元素尺寸.x;
            // GetPivotOffset's x is 0, 0.5 or 1 for left, centre or right. A 500-wide panel with 2
            // centred columns 100 wide shifts each row by 150.
            if (null != 表格)
            {
                // 容器锚点决定整行在视口宽度里靠左, 居中还是靠右
                x += (Viewport.panel.width - Cols * 元素尺寸.x) * NGUIMath.GetPivotOffset(表格.容器锚点).x;
            }
            row.transform.localPosition = new Vector3(x, -(index / Cols) * 元素尺寸.y, 0f);
            if (null != OnItemOpt)
            {
                OnItemOpt(index, TableItemOpt.add, row, mItems[index]);
            }
            else
            {
                mRowIndex[r] = -1;     // 界面的参数在InitView之前给出: 有了OnItemOpt再填这行
                // mUnfilled makes LateUpdate call Bind again once OnItemOpt has a handler, and the
                // -1 makes that Bind give this row its item.
                mUnfilled = true;
            }
        }

        void LateUpdate()
        {
            // This top item is not clamped before being compared with mFirst. Scrolling across a
            // line boundary rebinds rows with no AddItem call.
            int first = Mathf.FloorToInt(Viewport.Offset.y / Mathf.Max(1f, 元素尺寸.y)) * Cols;
            if (first != mFirst || (mUnfilled && null != OnItemOpt))
            {
                mUnfilled = false;
                Bind();
            }
            if (mChanged)
            {
                mChanged = false;
                bool resetScrollPos = false;
                if (null != OnItemOvered)
                {
                    // The only call passes true. A handler that sets resetScrollPos sends the view
                    // back to the first item.
                    OnItemOvered(true, ref resetScrollPos);
                }
                if (resetScrollPos)
                {
                    ScrollFront(false);
                }
            }
        }
    }
}
