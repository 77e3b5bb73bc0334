/*
 * 裁剪面板做的滚动视口: 视口向内容里移动的距离记为偏移(竖直向下, 水平向右为正), 面板随之移动而裁剪区反向移动,
 * 内容看上去向相反方向滚动. 偏移限制在 0 到 内容尺寸减视口尺寸 之间.
 */
using UnityEngine;

public class ScrollViewport : MonoBehaviour
{
    public delegate void EventHanler();
    public EventHanler onDragFinished;

    /// <summary>非0的方向可以滚动</summary>
    public Vector2 滚动速度 = new Vector2(0f, 1f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    private UIPanel mPanel;
    private Vector3 mOrigin;
    private bool mOriginSet;
    private Vector2 mOffset;
    private Vector2 mContentSize;

    public UIPanel panel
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

    public Vector2 ViewSize
    {
        get { return new Vector2(panel.width, panel.height); }
    }

    /// <summary>内容尺寸, 决定能滚多远</summary>
    public Vector2 ContentSize
    {
        get { return mContentSize; }
        set { mContentSize = value; MoveTo(mOffset); }
    }

    private void MoveTo(Vector2 offset)
    {
        if (!mOriginSet)
        {
            mOrigin = transform.localPosition;
            mOriginSet = true;
        }
        Vector2 max = new Vector2(Mathf.Max(0f, mContentSize.x - panel.width), Mathf.Max(0f, mContentSize.y - panel.height));
        mOffset.x = 滚动速度.x != 0f ? Mathf.Clamp(offset.x, 0f, max.x) : 0f;
        mOffset.y = 滚动速度.y != 0f ? Mathf.Clamp(offset.y, 0f, max.y) : 0f;
        transform.localPosition = mOrigin + new Vector3(-mOffset.x, mOffset.y, 0f);
        panel.clipOffset = new Vector2(mOffset.x, -mOffset.y);
    }

    /// <summary>回到内容的开头</summary>
    public void ResetPosition()
    {
        MoveTo(Vector2.zero);
    }

    /// <summary>按内容尺寸size滚到pos处; 竖直滚动时pos为内容向上的位置(0为开头, 越小越往后), 水平时为向右的距离</summary>
    public void Scroll(float pos, Vector3 size, UIWidget.Pivot pivot)
    {
        contentPivot = pivot;
        mContentSize = size;
        if (滚动速度.x != 0f)
        {
            MoveTo(new Vector2(pos, mOffset.y));
        }
        else
        {
            MoveTo(new Vector2(mOffset.x, -pos));
        }
    }

    /// <summary>拖动: 内容随手指移动delta</summary>
    public void Drag(Vector2 delta)
    {
        MoveTo(new Vector2(mOffset.x - delta.x * 滚动速度.x, mOffset.y + delta.y * 滚动速度.y));
        if (null != onDragFinished)
        {
            onDragFinished();
        }
    }
}
