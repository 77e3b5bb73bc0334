/*
 * A popup for viewing or changing a copy-scene room's loot assignment mode. SetParam anchors it
 * beside a given widget. The room master then sees the toggle that matches the room's current
 * mode, and a guest sees the panel showing that mode. OnModeChanged is wired to the master's
 * toggles. It sends a mode-change request only when the picked mode differs from the room's,
 * records it in SharedCopyScenesInfo.LastRoomAssignMode, and closes the popup.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.CopyScene;
using Scrolling;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class AssignModeDialog : PopupDialogView
    {
        public GameObject 房主面板;
        public GameObject 房客面板;
        public GameObject 掷点分配;
        public GameObject 队长分配;
        public UIToggle 队长分配按钮;
        public UIToggle 掷点分配按钮;
        public UIWidget 房主底板;
        public UIWidget 房客底板;

        protected override void SetParam(params object[] ps)
        {
            // Only a single UIWidget argument is handled. Any other argument count leaves both the
            // panels and the position untouched.
            if (ps.Length == 1)
            {
                var parent = this.transform.parent;
                var w = ps[0] as UIWidget;
                // Parenting to the widget for a moment lets localPosition be set in the widget's
                // space. The offset is half the width plus 5 to the right and half the height plus
                // 5 down, so a 100x40 widget gives (55, -25). Restoring the parent keeps that
                // world position.
                this.transform.parent = w.transform;
                this.transform.localPosition = new Vector3(w.width * 0.5f + 5f, -(w.height * 0.5f + 5f));
                this.transform.parent = parent;

                if (CopySceneRoomView.Inst.RoomMasterIsMe == false)
                {
                    房主面板.gameObject.SetActive(false);
                    房客面板.gameObject.SetActive(true);
                    this.UpdateModeData(SharedCopyScenesInfo.Inst.MyRoomData.Mode);
                }
                else
                {
                    房主面板.gameObject.SetActive(true);
                    房客面板.gameObject.SetActive(false);
                    // If setting a toggle here fires OnModeChanged, that handler returns early
                    // because the mode already matches the room's.
                    switch (SharedCopyScenesInfo.Inst.MyRoomData.Mode)
                    {
                        case 分配模式.掷点分配:
                            this.掷点分配按钮.value = true;
                            break;

                        case 分配模式.队长分配:
                            队长分配按钮.value = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows exactly one of the two mode displays. Any other enum value leaves both displays as
        /// they are.
        /// </summary>
        private void UpdateModeData(分配模式 mode)
        {
            switch (mode)
            {
                case 分配模式.掷点分配:
                    掷点分配.gameObject.SetActive(true);
                    队长分配.gameObject.SetActive(false);
                    break;

                case 分配模式.队长分配:
                    掷点分配.gameObject.SetActive(false);
                    队长分配.gameObject.SetActive(true);
                    break;
            }
        }

        public void OnModeChanged()
        {
            // Grouped toggles also fire when they are switched off. Only the toggle being switched
            // on is handled.
            if (!UIToggle.current.value)
                return;

            if (UIToggle.current == 队长分配按钮)
            {
                // Reselecting the room's current mode sends nothing and keeps the popup open.
                if (SharedCopyScenesInfo.Inst.MyRoomData.Mode == 分配模式.队长分配)
                    return;

                TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长更新分配模式,
                    分配模式.队长分配));
                // The requested mode is recorded locally without waiting for a server reply.
                SharedCopyScenesInfo.LastRoomAssignMode = 分配模式.队长分配;
                this.OnClose();
            }
            else if (UIToggle.current == 掷点分配按钮)
            {
                if (SharedCopyScenesInfo.Inst.MyRoomData.Mode == 分配模式.掷点分配)
                    return;

                TcpIPNetwork.Inst.SendMessage(C2S_Msg_NoLock<C2S_ChangeRoomParam>.Create(房间参数类型.队长更新分配模式,
                    分配模式.掷点分配));
                SharedCopyScenesInfo.LastRoomAssignMode = 分配模式.掷点分配;
                this.OnClose();
            }
        }
    }
}
