/*
 * Stores the bounds from the last reposition and raises OnReposed with them. Subclasses call
 * OnReposition, and Bounds reads the stored value back.
 */
using UnityEngine;
public class ScrollCameraContainer : UIWidgetContainer
{
    public delegate void ReposEventHandler(Bounds b);

    protected Bounds mBounds;

    public event ScrollCameraContainer.ReposEventHandler OnReposed;

    public Bounds Bounds
    {
        get
        {
            return this.mBounds;
        }
    }

    protected void OnReposition(Bounds b)
    {
        this.mBounds = b;
        if (this.OnReposed != null)
        {
            this.OnReposed(this.mBounds);
        }
    }
}
