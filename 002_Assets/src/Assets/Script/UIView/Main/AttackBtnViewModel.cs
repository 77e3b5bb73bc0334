/*
 * Waits frame by frame until a local player controller exists. It then sets this object's
 * UIButtonMessage so a press calls OnAttackButtonPressed on the controller, and removes itself so
 * the setup runs once.
 */
using Assets.Script.Controllers;
using UnityEngine;

namespace Assets.Script.UIView.Main
{
    public class AttackBtnViewModel : MonoBehaviour 
    {
        void Update()
        {
            H2DLocalPlayerController ctrl = H2DLocalPlayerController.LocalPlayerController;
            if (null == ctrl)
            {
                return;
            }

            // Reuses an existing UIButtonMessage rather than adding a second one.
            UIButtonMessage msg = gameObject.GetComponent<UIButtonMessage>();
            if (null == msg)
            {
                msg = gameObject.AddComponent<UIButtonMessage>();
            }

            msg.trigger = UIButtonMessage.Trigger.OnPress;
            msg.target = ctrl.gameObject;
            msg.functionName = "OnAttackButtonPressed";

            Object.DestroyObject(this);
        }
    }
}
