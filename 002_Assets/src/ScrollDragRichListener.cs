/*
 * Resizes a scroll panel's clip region to follow a rich text's new size, keeping the inherited
 * drag-scroll behaviour; it subscribes to the text's height-change event on Start and unsubscribes
 * on destroy.
 */
using UnityEngine;
using Assets.Script.UIView.Control;

public class ScrollDragRichListener : UIDragScrollView
{
    public SimpleRichText 监听富文本;
    public UIPanel 滚动面板;
    public Vector2 附加尺寸;

    private void Start()
    {
        监听富文本.OnChangeHeight += OnRichSizeChanged;
    }

    private void OnDestroy()
    {
        if (null != 监听富文本)
        {
            监听富文本.OnChangeHeight -= OnRichSizeChanged;
        }
    }

    private void OnRichSizeChanged(Bounds o,Bounds n,int maxHeight)
    {
        var size = Mathf.CeilToInt(n.size.y);
        var clip = 滚动面板.baseClipRegion;
        clip.z = n.size.x + 附加尺寸.x;
        if (maxHeight > 0)
        {
            // A positive maxHeight caps the clip height: text 250 high, maxHeight 200, extra 10
            // gives 210.
            clip.w = size > maxHeight ? maxHeight + 附加尺寸.y : size + 附加尺寸.y;
        }
        else
        {
            clip.w = size + 附加尺寸.y;
        }
        滚动面板.baseClipRegion = clip;
    }
}
