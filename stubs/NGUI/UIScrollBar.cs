// Stand-in for the NGUI kit: UIScrollBar, a progress bar whose foreground size shows the visible part.
using UnityEngine;

public class UIScrollBar : UISlider
{
    [SerializeField] protected float mSize = 1f;

    public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}
