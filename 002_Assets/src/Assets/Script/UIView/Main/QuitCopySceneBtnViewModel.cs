/*
 * Makes its GameObject a quit button. Awake wires the click to OnClicked. In scenes 91 and 92 a
 * click sends a chat command at once. Elsewhere it shows a confirmation dialog whose text depends
 * on the scene type. OnRealQuit sends the leave request only when confirm is pressed.
 */
using UnityEngine;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Logic.Models;
using Assets.Script.UIView.Popup;
using Assets.Script.Tools;
using Assets.Script.LuaSupport;
using LuaDataTable = Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Text;

namespace Assets.Script.UIView.Main
{
    public class QuitCopySceneBtnViewModel : MonoBehaviour
    {
        void Awake()
        {
            // Reuses an existing UIButtonMessage or adds one, so there is never a second
            // component.
            UIButtonMessage btn = gameObject.GetComponent<UIButtonMessage>();
            if (null == btn)
            {
                btn = gameObject.AddComponent<UIButtonMessage>();
            }
            btn.trigger = UIButtonMessage.Trigger.OnClick;
            btn.target = gameObject;
            // The click is dispatched by this name, so renaming OnClicked without updating the
            // string silently breaks the button.
            btn.functionName = "OnClicked";
        }

        void OnClicked()
        {
            // Scene ids 91 and 92 skip the dialog and send the text "@g 100" on the current chat
            // channel instead of a leave request.
            if (LocalPlayer.Inst.InSceneID == 91 || LocalPlayer.Inst.InSceneID == 92)
            {
                TcpIPNetwork.Inst.SendMessage(C2S_Chat.Create(聊天频道.当前, string.Empty, string.Empty, "@g 100", string.Empty, null));
            }
            else if (null != InSceneLogicModel.Inst)
            {
                // Reached only when InSceneLogicModel.Inst exists, so a click elsewhere does
                // nothing then.
                switch (InSceneLogicModel.Inst.SceneType)
                {
                    case LuaDataTable.场景类型.竞技场:
                        PopupDialogView.Popup(弹框类型.确认提示, new PopupDialogView.ButtonEventHandler(OnRealQuit), SharedShowStrings.退出房间.ToString(), SharedShowStrings.此时退出竞技场.ToString() + "，"
                            + SharedShowStrings.本次战斗将判定为逃跑.ToString() + "，" + SharedShowStrings.并且不会获得本场战斗的奖励.ToString() + "，" + SharedShowStrings.确定退出吗.ToString() + "？");
                        break;
                    case LuaDataTable.场景类型.切磋:
                        PopupDialogView.Popup(弹框类型.确认提示, new PopupDialogView.ButtonEventHandler(OnRealQuit), SharedShowStrings.终止切磋.ToString(), SharedShowStrings.确定提前终止本次切磋吗.ToString() + "？");
                        break;
                    case LuaDataTable.场景类型.擂台:
                        PopupDialogView.Popup(弹框类型.确认提示, new PopupDialogView.ButtonEventHandler(OnRealQuit), SharedShowStrings.终止擂台比武.ToString(), SharedShowStrings.确定提前终止本次擂台比武吗.ToString() + "？");
                        break;
                    // Any other scene type gets the generic leave prompt.
                    default:
                        PopupDialogView.Popup(弹框类型.确认提示, new PopupDialogView.ButtonEventHandler(OnRealQuit), SharedShowStrings.退出副本.ToString(), SharedShowStrings.确定退出副本吗.ToString() + "？");
                        break;
                }
            }
        }

        bool OnRealQuit(弹框按钮 t, params object[] ps)
        {
            if (弹框按钮.确认 == t)
            {
                TcpIPNetwork.Inst.SendMessage(C2S_LeaveCopyScene.Create());
            }
            // Returns true for every button, and cancel sends nothing.
            return true;
        }
    }
}
