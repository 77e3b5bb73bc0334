/*
 * Works as a one-shot binder. Once the local player controller exists, it makes sure the parent
 * has a UISlider set to 0.5. It then makes sure this object and the slider's object each carry
 * exactly two UIButtonMessage components, wired so that press sends OnMoveStackPressed and release
 * sends OnMoveStackReleased to the controller. Finally it destroys itself.
 */
using Assets.Script.Controllers;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  public class MoveStackViewModel : MonoBehaviour {
    void Update() {
      var ctrl = H2DLocalPlayerController.LocalPlayerController;
      if (null == ctrl) {
        return;
      }
      var thumb = transform.parent.GetComponent<UISlider>();
      if (null == thumb) {
        thumb = transform.parent.gameObject.AddComponent<UISlider>();
      }
      thumb.value = 0.5f;

      var buttonMsg = gameObject.GetComponents<UIButtonMessage>();
      // Unless there are exactly two, every existing one is destroyed and two fresh ones are
      // added; for example, a single leftover is removed and replaced by a new pair, so the pair
      // is never stacked on top of old components.
      if (null == buttonMsg || buttonMsg.Length != 2) {
        if (null != buttonMsg) {
          for (int i = 0; i < buttonMsg.Length; i++) {
            DestroyObject(buttonMsg[i]);
          }
        }
        buttonMsg = new UIButtonMessage[2];
        buttonMsg[0] = gameObject.AddComponent<UIButtonMessage>();
        buttonMsg[1] = gameObject.AddComponent<UIButtonMessage>();
      }
      buttonMsg[0].trigger = UIButtonMessage.Trigger.OnPress;
      buttonMsg[0].target = ctrl.gameObject;
      buttonMsg[0].functionName = "OnMoveStackPressed";

      buttonMsg[1].trigger = UIButtonMessage.Trigger.OnRelease;
      buttonMsg[1].target = ctrl.gameObject;
      buttonMsg[1].functionName = "OnMoveStackReleased";

      // The same check repeats on the parent object holding the slider.
      buttonMsg = thumb.GetComponents<UIButtonMessage>();
      if (null == buttonMsg || buttonMsg.Length != 2) {
        if (null != buttonMsg) {
          for (int i = 0; i < buttonMsg.Length; i++) {
            DestroyObject(buttonMsg[i]);
          }
        }
        buttonMsg = new UIButtonMessage[2];
        buttonMsg[0] = thumb.gameObject.AddComponent<UIButtonMessage>();
        buttonMsg[1] = thumb.gameObject.AddComponent<UIButtonMessage>();
      }
      buttonMsg[0].trigger = UIButtonMessage.Trigger.OnPress;
      buttonMsg[0].target = ctrl.gameObject;
      buttonMsg[0].functionName = "OnMoveStackPressed";

      buttonMsg[1].trigger = UIButtonMessage.Trigger.OnRelease;
      buttonMsg[1].target = ctrl.gameObject;
      buttonMsg[1].functionName = "OnMoveStackReleased";

      // Removing this component stops Update from repeating the binding on later frames.
      DestroyObject(this);
    }
  }
}
