// Stand-in for the NGUI kit: UIDragScrollView hands the presses and drags on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnPress(bool pressed)
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (enabled && scrollView != null && NGUITools.GetActive(gameObject)) scrollView.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && scrollView != null && NGUITools.GetActive(gameObject)) scrollView.Drag();
    }

    void OnScroll(float delta)
    {
        if (enabled && scrollView != null && NGUITools.GetActive(gameObject)) scrollView.Scroll(delta);
    }
}
