// Stand-in for the NGUI kit: UIScrollView moves its content inside its panel's clip region with drags, keeping it in bounds.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public float scrollWheelFactor = 0.25f;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    /// <summary>
    /// No code in this stub reads this; NGUI's scroll view fades its scroll bars by it.
    /// </summary>
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;

    protected UIPanel mPanel;
    protected bool mPressed;
    protected bool mDragStarted;
    protected bool mIgnoreCallbacks;

    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
    public bool isDragging { get { return mPressed && mDragStarted; } }
    public virtual Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    // The panel's clip region in the content's space: centre (x, y) and size (z, w).
    Vector4 ClipArea()
    {
        Vector4 cr = panel != null ? panel.baseClipRegion : new Vector4(0f, 0f, Screen.width, Screen.height);
        Vector2 co = panel != null ? panel.clipOffset : Vector2.zero;
        return new Vector4(cr.x + co.x, cr.y + co.y, cr.z, cr.w);
    }

    public void Press(bool pressed)
    {
        if (!enabled) return;
        mPressed = pressed;
        if (pressed) { mDragStarted = false; return; }
        if (restrictWithinPanel) RestrictWithinBounds(dragEffect == DragEffect.None);
        if (mDragStarted && onDragFinished != null) onDragFinished();
    }

    /// <summary>Moves the content with the current touch's drag.</summary>
    public void Drag()
    {
        if (!enabled || !mPressed) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        // This stub moves the content by the raw touch delta with no momentum; NGUI projects the
        // touch onto the panel's plane and keeps momentum.
        Vector2 d = UICamera.currentTouch.delta;
        MoveRelative(new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f));
        if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
    }

    public void Scroll(float delta)
    {
        if (!enabled) return;
        // The wheel moves the content at once here; NGUI adds it to momentum that is applied over
        // later frames.
        float d = delta * scrollWheelFactor * 100f;
        MoveRelative(canMoveVertically ? new Vector3(0f, -d, 0f) : new Vector3(d, 0f, 0f));
        if (restrictWithinPanel) RestrictWithinBounds(true);
    }

    /// <summary>Moves the content; the clip region follows so it stays over the same place on screen.</summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= relative.x;
            co.y -= relative.y;
            panel.clipOffset = co;
        }
        UpdateScrollbars(false);
    }

    /// <summary>
    /// The instant flag is ignored: the content always jumps into place, where NGUI springs it back
    /// unless instant is set.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector4 c = ClipArea();
        Vector3 offset = NGUIMath.ConstrainRect(b.min, b.max, new Vector2(c.x - c.z * 0.5f, c.y - c.w * 0.5f), new Vector2(c.x + c.z * 0.5f, c.y + c.w * 0.5f));
        if (!canMoveHorizontally) offset.x = 0f;
        if (!canMoveVertically) offset.y = 0f;
        if (offset.sqrMagnitude < 0.01f) return false;
        MoveRelative(offset);
        return true;
    }

    /// <summary>Scrolls to the given place: 0 shows the left/top of the content, 1 the right/bottom.</summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 c = ClipArea();
        float hx = c.z * 0.5f, hy = c.w * 0.5f;
        float minX = b.min.x + hx, maxX = b.max.x - hx;
        float minY = b.min.y + hy, maxY = b.max.y - hy;
        if (minX > maxX) minX = maxX = (minX + maxX) * 0.5f;
        if (minY > maxY) minY = maxY = (minY + maxY) * 0.5f;
        Vector3 offset = new Vector3(canMoveHorizontally ? c.x - Mathf.Lerp(minX, maxX, x) : 0f, canMoveVertically ? c.y - Mathf.Lerp(maxY, minY, y) : 0f, 0f);
        if (!updateScrollbars) mIgnoreCallbacks = true;
        MoveRelative(offset);
        mIgnoreCallbacks = false;
    }

    public void ResetPosition()
    {
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, true);
    }

    /// <summary>Sets the scroll bars to where the clip region stands in the content.</summary>
    public virtual void UpdateScrollbars(bool recalculateBounds)
    {
        // recalculateBounds is ignored, as bounds are measured anew on each read; unlike NGUI, a
        // bar's own onChange never moves the content here.
        if (mIgnoreCallbacks || (horizontalScrollBar == null && verticalScrollBar == null)) return;
        Bounds b = bounds;
        Vector4 c = ClipArea();
        mIgnoreCallbacks = true;
        if (horizontalScrollBar != null && b.size.x > c.z)
            horizontalScrollBar.value = Mathf.InverseLerp(b.min.x + c.z * 0.5f, b.max.x - c.z * 0.5f, c.x);
        if (verticalScrollBar != null && b.size.y > c.w)
            verticalScrollBar.value = Mathf.InverseLerp(b.max.y - c.w * 0.5f, b.min.y + c.w * 0.5f, c.y);
        mIgnoreCallbacks = false;
    }
}
