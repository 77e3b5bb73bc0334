// Stand-in for the NGUI kit: UIWidget keeps colour, alpha, depth, size and pivot as set.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    public bool autoResizeBoxCollider = false;
    /// <summary>False leaves the widget out of NGUIMath.CalculateRelativeWidgetBounds.</summary>
    public bool CalcRelativeBounds = true;
    protected bool mChanged = true;
    protected bool mNotDrawGeometry = false;

    public Color color { get { return mColor; } set { mColor = value; mChanged = true; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; mChanged = true; } }
    /// <summary>
    /// Only stores the value; NGUI's setter also takes the widget out of its panel and adds it
    /// back, so that the draw order follows the new depth.
    /// </summary>
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; mChanged = true; } }
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, minWidth); mChanged = true; if (autoResizeBoxCollider) ResizeCollider(); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, minHeight); mChanged = true; if (autoResizeBoxCollider) ResizeCollider(); }
    }

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    /// <summary>The part drawn, as fractions of the size: left, bottom, right, top.</summary>
    public Vector4 drawRegion { get { return mDrawRegion; } set { mDrawRegion = value; mChanged = true; } }
    [SerializeField] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

    public virtual Texture mainTexture { get { return null; } set { } }
    public virtual Material material { get { return null; } set { } }

    public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

    /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
            float x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; ++i) c[i] = cachedTransform.TransformPoint(c[i]);
            return c;
        }
    }

    public virtual void MarkAsChanged() { mChanged = true; }
    /// <summary>
    /// Empty here; NGUI snaps the widget's position and size to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect() { }
    /// <summary>
    /// Empty here; NGUI takes the widget out of its panel and its draw call.
    /// </summary>
    public void RemoveFromPanel() { }
    public void ResizeCollider() { NGUITools.UpdateWidgetCollider(cachedGameObject); }
}
