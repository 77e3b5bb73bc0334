// Stand-in for the NGUI kit: UIFont, a font asset that hands out its dynamic font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
    [SerializeField] Font mDynamicFont;

    public Font dynamicFont { get { return mDynamicFont; } set { mDynamicFont = value; } }
}
