/*
 * Lists the rooms of one multiplayer instance, 副本ID, and lets the player create a room, join one
 * or fast-join. InitView requests the room list from the server, and OnRefushUI rebuilds the table
 * from the room dictionary kept in SharedCopyScenesInfo for that id. Every create or join request
 * is skipped while LocalPlayer is in ring state. Locked rooms and new rooms go through a popup
 * whose callback sends the string it receives. Closing the view through OnClose asks the server
 * for the activity list again.
 */
namespace Assets.Script.UIView.Activity
{
    using Assets.Script.LuaSupport.LuaDataTable;
    using Assets.Script.Logic.ViewModels;
    using Assets.Script.Network.Messages;
    using Assets.Script.Network.TcpIP;
    using Assets.Script.Objects.Characters;
    using Assets.Script.Shared;
    using Assets.Script.Tools;
    using Assets.Script.UIView.Control;
    using Assets.Script.UIView.Popup;
    using Scrolling;
    using System.Collections.Generic;
    using UnityEngine;

    internal class MultiActivityCopySceneView : UISingleViewFadePanel<MultiActivityCopySceneView>
    {
        public ScrollTableView 房间列表;
        public UIButton 快速加入按钮;
        public UIButton 创建房间按钮;
        public UILabel 暂无房间标签;
        public 活动绑定功能类型 类型 = 活动绑定功能类型.max;
        /// <summary>
        /// -1 means no instance is set; OnFastJoinRoom sends nothing until it is 0 or more.
        /// </summary>
        public int 副本ID = -1;
        public UILabel 副本类型;
        public UILabel 副本名;
        public SimpleRichText 简介;
        /// <summary>
        /// Set by OnJoinRoom(bool, string) before the password popup opens, so the popup callback
        /// can send the chosen room id.
        /// </summary>
        private string mSelectedRoomID = string.Empty;

        /// <summary>
        /// Calls the base OnClose directly, so unlike this class's OnClose it does not request the
        /// activity list.
        /// </summary>
        public void GoToRoom()
        {
            base.OnClose();
        }

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }
            this.房间列表.OnItemOpt += new ScrollTableView.ItemOptEvent(this.OnRoomItemOpt);
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_ViewCopySceneListInRoom>.Create(new object[] { this.副本ID }));
            return true;
        }

        /// <summary>
        /// Popup callback: on confirm it sends a create request with the first popup parameter as a
        /// string. It returns true whether or not it sent anything.
        /// </summary>
        private bool OnCreateRoom(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                if (LocalPlayer.Inst.InRingState)
                {
                    return true;
                }
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_CreateCopySceneRoom>.Create(new object[] { this.副本ID, ps[0] as string }));
            }
            return true;
        }

        protected override void OnEnterFadeIn()
        {
            base.OnEnterFadeIn();
            // Only types strictly between 无 and max get a description; for example, type 7 loads
            // "Activity/AT0007_Desc.html", padded to four digits.
            if ((this.类型 > 活动绑定功能类型.无) && (this.类型 < 活动绑定功能类型.max))
            {
                this.简介.Clear();
                this.简介.地址 = "Activity/AT" + ((int)this.类型).ToString("D4") + "_Desc.html";
                this.简介.重新解析 = true;
            }
        }

        /// <summary>
        /// Popup callback for a locked room. It sends the instance id, the room stored in
        /// mSelectedRoomID and the popup's string.
        /// </summary>
        private bool OnJoinRoom(弹框按钮 t, params object[] ps)
        {
            if (t == 弹框按钮.确认)
            {
                if (LocalPlayer.Inst.InRingState)
                {
                    return true;
                }
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(new object[] { this.副本ID, this.mSelectedRoomID, ps[0] as string }));
            }
            return true;
        }

        public override void OnClose()
        {
            base.OnClose();
            // The flag is set before the list request is sent.
            SharedActivityInfo.RecvListOpenView = true;
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_GetActivityList>.Create(new object[0]));
        }

        public void OnCreateRoom()
        {
            if (!LocalPlayer.Inst.InRingState)
            {
                PopupDialogView.Popup(弹框类型.创建房间, new PopupDialogView.ButtonEventHandler(this.OnCreateRoom), new object[0]);
            }
        }

        public void OnFastJoinRoom()
        {
            if ((this.副本ID >= 0) && !LocalPlayer.Inst.InRingState)
            {
                // Fast join sends an empty room id and an empty string in place of a specific room
                // and password.
                AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(new object[] { this.副本ID, string.Empty, string.Empty }));
            }
        }

        public void OnJoinRoom(bool locked, string roomID)
        {
            this.mSelectedRoomID = roomID;
            if (!LocalPlayer.Inst.InRingState)
            {
                // Locked rooms ask for input through the popup first; open rooms are joined at
                // once with an empty string.
                if (locked)
                {
                    PopupDialogView.Popup(弹框类型.加入房间, new PopupDialogView.ButtonEventHandler(this.OnJoinRoom), new object[0]);
                }
                else
                {
                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_EnterCopySceneRoom>.Create(new object[] { this.副本ID, this.mSelectedRoomID, string.Empty }));
                }
            }
        }

        /// <summary>
        /// Expects ps as [roomId, CopySceneRoom], the shape added in OnRefushUI, and passes the row
        /// index and this view's 类型 to the row.
        /// </summary>
        private void OnRoomItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    if ((ps != null) && (ps.Length == 2))
                    {
                        CopySceneRoom roomData = ps[1] as CopySceneRoom;
                        if (roomData != null)
                        {
                            MultiCopySceneRoomItem component = item.GetComponent<MultiCopySceneRoomItem>();
                            if (null != component)
                            {
                                component.SetData(roomData as PlayerCopySceneRoom, index, this.类型);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Re-enables both buttons, then fills the list from SharedCopyScenesInfo[副本ID]. A null or
        /// empty dictionary shows 暂无房间标签 instead. It returns true in both cases.
        /// </summary>
        public override bool OnRefushUI(params object[] ps)
        {
            InstanceLuaTable.ValDesc desc = InstanceLuaTable.Inst[this.副本ID];
            if (desc != null)
            {
                this.副本名.text = desc.HorName;
            }
            this.房间列表.ClearItem();
            this.创建房间按钮.isEnabled = true;
            this.快速加入按钮.isEnabled = true;
            Dictionary<string, CopySceneRoom> dictionary = AutoSingleT<SharedCopyScenesInfo>.Inst[this.副本ID];
            if ((dictionary != null) && (dictionary.Count > 0))
            {
                this.暂无房间标签.gameObject.SetActive(false);
                foreach (string str in dictionary.Keys)
                {
                    this.房间列表.AddItem(new object[] { str, dictionary[str] });
                }
                return true;
            }
            this.暂无房间标签.gameObject.SetActive(true);
            return true;
        }
    }
}
