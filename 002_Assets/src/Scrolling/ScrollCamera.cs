/*
 * Forwards NGUI press, drag and scroll messages from this object to a ScrollCameraViewport. When
 * none is assigned, it looks one up among the parents on enable. Events are dropped while the
 * component is disabled, the object is inactive or no viewport is found.
 */
using UnityEngine;
namespace Scrolling
{
    public class ScrollCamera : MonoBehaviour
    {
        public ScrollCameraViewport 关联滚动相机;

        /// <summary>
        /// Set in OnEnable and cleared in OnDisable, so forwarding stops while the component is
        /// disabled.
        /// </summary>
        private bool mEnabled;

        private void OnEnable()
        {
            if (this.关联滚动相机 == null)
            {
                this.关联滚动相机 = NGUITools.FindInParents<ScrollCameraViewport>(base.gameObject);
            }
            this.mEnabled = true;
        }

        private void OnDisable()
        {
            this.mEnabled = false;
        }

        private void OnPress(bool isPressed)
        {
            if (this.mEnabled && NGUITools.GetActive(base.gameObject) && this.关联滚动相机 != null)
            {
                this.关联滚动相机.Press(isPressed);
            }
        }

        private void OnDrag(Vector2 delta)
        {
            if (this.mEnabled && NGUITools.GetActive(base.gameObject) && this.关联滚动相机 != null)
            {
                this.关联滚动相机.Drag(delta);
            }
        }

        private void OnScroll(float delta)
        {
            if (this.mEnabled && NGUITools.GetActive(base.gameObject) && this.关联滚动相机 != null)
            {
                this.关联滚动相机.Scroll(delta);
            }
        }
    }
}
