// Stand-in for the NGUI kit: UIPanel keeps its alpha, depth and clip region.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    public bool widgetsAreStatic = false;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    /// <summary>
    /// Always the clip size here; NGUI gives the screen size for unclipped panels.
    /// </summary>
    public float width { get { return mClipRange.z; } }
    public float height { get { return mClipRange.w; } }
}
