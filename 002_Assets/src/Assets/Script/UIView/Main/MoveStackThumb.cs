/*
 * Drives a horizontal movement stick made of two touch zones and a slider, where 0 means left, 0.5
 * centre and 1 right. Start registers the handlers. Pressing either zone shows the backdrop, sets
 * the slider to that side and gives the slider to the controller, and dragging sets it by which
 * side of a split line the touch is on. Release resets the slider to 0.5 and notifies the
 * controller. The slider's onChange tells the controller about changes only while mPressed is set,
 * and highlights the matching button; OnPress on this object follows a similar path through
 * OnMoveStackPress.
 */
using Assets.Script.Controllers;
using Assets.Script.Tools;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  public class MoveStackThumb : MonoBehaviour {
    public GameObject 按下显示底板;

    public UIButton 左按钮;
    public UIButton 右按钮;

    public UIWidget 左滑动区;
    public UIWidget 右滑动区;

    public UISlider 滑杆;

    /// <summary>
    /// Gates every controller change notification and the button highlighting.
    /// </summary>
    private bool mPressed;

    void Start() {
      var rootPanel = SingletonMBT<NGUI2DRootPanel>.Inst;
      if (null == rootPanel) {
        return;
      }

      var screenPos = rootPanel.mUICamera.WorldToScreenPoint(左滑动区.transform.position);
      // The split line is the screen x of the left zone's position moved right by half its width;
      // it is computed once here and never updated.
      screenPos.x += 左滑动区.width * 0.5f;

      // While pressed, a value above 0.5 highlights the right button and one below 0.5 the left;
      // exactly 0.5, or not pressed, leaves both normal.
      EventDelegate.Add(滑杆.onChange, delegate {
        if (mPressed) {
          var ctrl = H2DLocalPlayerController.LocalPlayerController;
          if (null != ctrl) {
            ctrl.OnMoveStackChanged();
          }

          if (滑杆.value > 0.5) {
            左按钮.SetState(UIButtonColor.State.Normal, true);
            右按钮.SetState(UIButtonColor.State.Pressed, true);
            return;
          } else if (滑杆.value < 0.5) {
            左按钮.SetState(UIButtonColor.State.Pressed, true);
            右按钮.SetState(UIButtonColor.State.Normal, true);
            return;
          }
        }

        左按钮.SetState(UIButtonColor.State.Normal, true);
        右按钮.SetState(UIButtonColor.State.Normal, true);
      });

        var evt = UIEventListener.Get(左滑动区.gameObject);
        evt.onPress += delegate (GameObject go, bool state) {
          var ctrl = H2DLocalPlayerController.LocalPlayerController;
          // mPressed is set before the slider value changes, so any onChange triggered by that
          // change sees the new state: a release resets the buttons, and a press highlights one.
          mPressed = state;
          if (!state) {
            if (null != ctrl) {
              ctrl.OnMoveStackReleased();
            }

            按下显示底板.SetActive(false);
            滑杆.value = 0.5f;
          } else {
            按下显示底板.SetActive(true);
            滑杆.value = 0;

            if (null != ctrl) {
              ctrl.OnMoveStackPressed(滑杆);
            }
          }
        };
        evt.onDrag += delegate (GameObject go, Vector2 delta) {
          // Drag uses only the last touch x: left of the split gives 0, right gives 1, and exactly
          // on it gives 0.5.
          if (UICamera.lastTouchPosition.x < screenPos.x) {
            滑杆.value = 0;
          } else if (UICamera.lastTouchPosition.x > screenPos.x) {
            滑杆.value = 1;
          } else {
            滑杆.value = 0.5f;
          }
        };

        // The right zone mirrors the left one, except that a press starts the slider at 1.
        evt = UIEventListener.Get(右滑动区.gameObject);
        evt.onPress += delegate (GameObject go, bool state) {
          var ctrl = H2DLocalPlayerController.LocalPlayerController;
          mPressed = state;
          if (!state) {
            if (null != ctrl) {
              ctrl.OnMoveStackReleased();
            }

            按下显示底板.SetActive(false);
            滑杆.value = 0.5f;
          } else {
            按下显示底板.SetActive(true);
            滑杆.value = 1;

            if (null != ctrl) {
              ctrl.OnMoveStackPressed(滑杆);
            }
          }
        };

        evt.onDrag += delegate (GameObject go, Vector2 delta) {
          if (UICamera.lastTouchPosition.x < screenPos.x) {
            滑杆.value = 0;
          } else if (UICamera.lastTouchPosition.x > screenPos.x) {
            滑杆.value = 1;
          } else {
            滑杆.value = 0.5f;
          }
        };
    }

    /// <summary>
    /// NGUI sends OnPress when this object's own collider is pressed or released.
    /// </summary>
    void OnPress(bool isPressed) {
      OnMoveStackPress(gameObject, isPressed);
    }

    void OnMoveStackPress(GameObject go, bool state) {
      if (state) {
        var ctrl = H2DLocalPlayerController.LocalPlayerController;
        if (null == ctrl) {
          return;
        }

        按下显示底板.SetActive(true);
        ctrl.OnMoveStackPressed(滑杆);
        mPressed = true;
        OnValueChanged();
      } else {
        var ctrl = H2DLocalPlayerController.LocalPlayerController;
        if (null == ctrl) {
          return;
        }

        ctrl.OnMoveStackReleased();
        按下显示底板.SetActive(false);
        右按钮.SetState(UIButtonColor.State.Normal, true);
        左按钮.SetState(UIButtonColor.State.Normal, true);
        mPressed = false;
        // Clearing the current touch's pressed target stops NGUI from routing that touch's further
        // events to this object.
        UICamera.currentTouch.pressed = null;
      }
    }

    /// <summary>
    /// Forwards a change only while pressed and only once the controller exists.
    /// </summary>
    public void OnValueChanged() {
      if (!mPressed) {
        return;
      }

      var ctrl = H2DLocalPlayerController.LocalPlayerController;
      if (null == ctrl) {
        return;
      }

      ctrl.OnMoveStackChanged();
    }
  }
}
