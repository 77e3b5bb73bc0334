// Stand-in for the NGUI kit: UIRoot, the top of a UI hierarchy and its scaling settings.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>The height the UI is laid out for.</summary>
    public int activeHeight
    {
        get
        {
            if (scalingStyle != Scaling.PixelPerfect) return manualHeight;
            int h = Mathf.Max(2, Screen.height);
            return Mathf.Clamp(h, minimumHeight, maximumHeight);
        }
    }

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment { get { return (float)activeHeight / Mathf.Max(2, Screen.height); } }
}
