/*
 * Marks the root of a UI drawn for a scroll camera and names that camera's viewport, so widgets
 * under it find the viewport to scroll.
 */
using UnityEngine;

public class ScrollCameraUIRoot : MonoBehaviour
{
    public ScrollCameraViewport 滚动相机;
}
