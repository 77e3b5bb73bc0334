// Stand-in for the NGUI kit: UIFont, a font asset that hands out its dynamic font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    [SerializeField] Font mDynamicFont;

    /// <summary>The dynamic font; a blank font asset (placeholder) hands out a blank font of its name.</summary>
    public Font dynamicFont { get { return mDynamicFont ?? (mDynamicFont = new Font { name = name }); } set { mDynamicFont = value; } }
}
