/*
 * Waits each frame until the local player controller exists, then configures a UIButtonMessage so
 * pressing this object sends OnJumpButtonPressed to the controller, and removes itself so this
 * binding runs once.
 */
using Assets.Script.Controllers;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
  /// <summary>
  /// 为跳跃按钮绑定本地玩家控制器的按下消息
  /// </summary>
  public class JumpBtnViewModel : MonoBehaviour {
    void Update() {
      var ctrl = H2DLocalPlayerController.LocalPlayerController;
      if (null == ctrl) {
        return;
      }

      var buttonMsg = gameObject.GetComponent<UIButtonMessage>();
      if (null == buttonMsg) {
        buttonMsg = gameObject.AddComponent<UIButtonMessage>();
      }
      buttonMsg.trigger = UIButtonMessage.Trigger.OnPress;
      buttonMsg.target = ctrl.gameObject;
      buttonMsg.functionName = "OnJumpButtonPressed";

      DestroyObject(this);
    }
  }
}
