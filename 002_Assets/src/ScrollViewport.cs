/*
 * 滚动视口: NGUI的滚动视图, 记着视口向内容里移动的距离(偏移, 竖直向下, 水平向右为正); 偏移限制在 0 到
 * 内容尺寸减裁剪区尺寸 之间. 默认竖直滚动.
 */
using UnityEngine;

public class ScrollViewport : UIScrollView
{
    private Vector2 mOffset;
    private Vector2 mContentSize;

    public ScrollViewport()
    {
        // Set in the constructor, so every instance scrolls vertically unless movement is changed
        // later.
        movement = Movement.Vertical;
    }

    public new UIPanel panel
    {
        get
        {
            if (null == mPanel)
            {
                mPanel = GetComponent<UIPanel>() ?? gameObject.AddComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    /// <summary>视口在内容中的偏移</summary>
    public Vector2 Offset
    {
        get { return mOffset; }
    }

    /// <summary>内容尺寸, 决定能滚多远</summary>
    public Vector2 ContentSize
    {
        get { return mContentSize; }
        // Setting the size re-clamps the current offset, so shrinking content pulls the view back
        // into range.
        set { mContentSize = value; MoveTo(mOffset); }
    }

    private void MoveTo(Vector2 offset)
    {
        // The farthest offset is content size minus clip size, never below 0: content 500 high in
        // a 300-high panel allows y from 0 to 200.
        Vector2 max = new Vector2(Mathf.Max(0f, mContentSize.x - panel.width), Mathf.Max(0f, mContentSize.y - panel.height));
        // An axis the view cannot move along is held at 0.
        offset.x = canMoveHorizontally ? Mathf.Clamp(offset.x, 0f, max.x) : 0f;
        offset.y = canMoveVertically ? Mathf.Clamp(offset.y, 0f, max.y) : 0f;
        Vector2 d = offset - mOffset;
        mOffset = offset;
        // Only the change is applied. x is negated and y is not, because the offset counts
        // rightward and downward.
        MoveRelative(new Vector3(-d.x, d.y, 0f));
    }

    /// <summary>回到内容的开头</summary>
    public new void ResetPosition()
    {
        MoveTo(Vector2.zero);
    }

    /// <summary>按内容尺寸size滚到pos处; 竖直滚动时pos为内容向上的位置(0为开头, 越小越往后), 水平时为向右的距离</summary>
    public void Scroll(float pos, Vector3 size, UIWidget.Pivot pivot)
    {
        contentPivot = pivot;
        mContentSize = size;
        // For vertical scrolling pos is negated: a pos of -100 becomes offset 100, a hundred units
        // into the content.
        MoveTo(canMoveVertically ? new Vector2(mOffset.x, -pos) : new Vector2(pos, mOffset.y));
    }

    /// <summary>滚动方向上把视口的位置直接设为pos, 不受内容范围限制</summary>
    public void ScrollNotChcekBounds(float pos, Vector2 size, UIWidget.Pivot pivot)
    {
        contentPivot = pivot;
        Vector3 p = transform.localPosition;
        // Goes around MoveTo, so the offset is not clamped and mContentSize is left as it was.
        Vector2 d = canMoveHorizontally ? new Vector2(p.x - pos, 0f) : new Vector2(0f, pos - p.y);
        mOffset += d;
        MoveRelative(new Vector3(-d.x, d.y, 0f));
    }

    /// <summary>竖直滚到偏移offs处(按内容尺寸size限制)</summary>
    public void Scroll_TaskList(Vector3 size, float offs)
    {
        mContentSize = size;
        MoveTo(new Vector2(mOffset.x, offs));
    }

    /// <summary>拖动: 内容随手指移动delta</summary>
    public void Drag(Vector2 delta)
    {
        // Dragging up by 20 raises offset y by 20, clamped to the content. onDragFinished fires
        // after every drag step, not only at the end.
        MoveTo(new Vector2(mOffset.x - delta.x, mOffset.y + delta.y));
        if (null != onDragFinished)
        {
            onDragFinished();
        }
    }
}
