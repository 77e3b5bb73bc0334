/*
 * Lets the player choose other players to invite. Switching tabs rebuilds 列表 and clears the
 * selection. Each added row's InviteToRoomPlayerItem is set up and recorded in 玩家列表. Each ticked
 * toggle, select-all press or change in visible rows recomputes mSelectPlayers and the enabled
 * state of the invite and select-all buttons. The confirm result is the selected player IDs as one
 * string array. Only the 附近玩家 tab adds rows, taken from PlayerManager; the other two tabs leave
 * the list empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.UIHlp;
using Assets.Script.Shared;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Objects.Characters;
using Assets.Script.Logic.ViewModels;
using Scrolling;

namespace Assets.Script.UIView.Popup
{
    // 邀请入队对话框
    public class InviteToRoomDialog : PopupDialogView
    {
        public ScrollTableView 列表;
        public UIToggle 好友页签;
        public UIToggle 帮会页签;
        public UIToggle 附近页签;
        public UIButton 邀请按钮;
        public UIButton 全选按钮;

        /// <summary>
        /// Row components in the order they were added; the selection is read from their 按钮
        /// toggles.
        /// </summary>
        public List<InviteToRoomPlayerItem> 玩家列表;

        /// <summary>
        /// IDs of ticked rows, rebuilt from 玩家列表 each time UpdateBtnState runs.
        /// </summary>
        private List<string> mSelectPlayers = new List<string>();

        protected override void SetParam(params object[] ps)
        {
            列表.OnItemOpt += OnItemOpt;
            列表.OnItemOvered += OnItemOvered;
        }

        public void OnChangePage()
        {
            // NGUI fires the toggle callback both for the tab switched off and for the one
            // switched on, so only the newly active tab is handled.
            if (!UIToggle.current.value)
                return;

            if (UIToggle.current == 好友页签)
                UpdateTabPlayers(邀请页签.我的好友);
            else if (UIToggle.current == 帮会页签)
                UpdateTabPlayers(邀请页签.帮派成员);
            else if (UIToggle.current == 附近页签)
                UpdateTabPlayers(邀请页签.附近玩家);
        }

        private void UpdateTabPlayers(邀请页签 tab)
        {
            // The table, tracked rows and selection are cleared together, so no ID from the
            // previous tab survives the switch.
            列表.ClearItem();
            玩家列表.Clear();
            mSelectPlayers.Clear();

            switch (tab)
            {
                case 邀请页签.我的好友:
                    break;
                case 邀请页签.帮派成员:
                    break;
                case 邀请页签.附近玩家:
                    Player[] ps = AutoSingleT<PlayerManager>.Inst.AllObjs;
                    for (int i = 0; i < ps.Length; ++i)
                        列表.AddItem(ps[i].ActorName, ps[i].Lvl, ps[i].BaseInfo.MaxHP, (职业类型)ps[i].Job, ps[i].ActorID);
                    break;
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    // Rows not given exactly five values are left unset and are not added to 玩家列表.
                    if (null == ps || ps.Length != 5)
                        return;

                    string 玩家名 = ps[0] as string;
                    int 玩家lvl = (int)ps[1];
                    int 玩家hp = (int)ps[2];
                    职业类型 玩家job = (职业类型)(int)ps[3];
                    string 玩家id = ps[4] as string;
                    InviteToRoomPlayerItem spi = item.GetComponent<InviteToRoomPlayerItem>();
                    if (null != spi)
                    {
                        spi.SetData(index, 玩家名, 玩家lvl, 玩家hp, 玩家job, 玩家id);
                        玩家列表.Add(spi);
                    }
                    break;
            }
        }

        private void OnItemOvered(bool changed, ref bool resetScrollPos)
        {
            // The buttons are recomputed only when the visible rows changed.
            if (changed)
                UpdateBtnState();
        }

        private void UpdateBtnState()
        {
            mSelectPlayers.Clear();
            for (int i = 0; i < 玩家列表.Count; ++i)
            {
                if (玩家列表[i].按钮.value)
                    mSelectPlayers.Add(玩家列表[i].玩家ID);
            }
            // Example: three rows with one ticked leaves one ID, which enables the invite button;
            // an empty list disables select-all.
            邀请按钮.isEnabled = mSelectPlayers.Count > 0;
            全选按钮.isEnabled = 玩家列表.Count > 0;
        }

        public void OnSelected()
        {
            // Unticking is ignored here, so the selection is refreshed only when a toggle turns
            // on.
            if (!UIToggle.current.value)
                return;

            UpdateBtnState();
        }

        public void OnSelectAll()
        {
            for (int i = 0; i < 玩家列表.Count; ++i)
            {
                if (!玩家列表[i].按钮.value)
                    玩家列表[i].按钮.value = true;
            }
            UpdateBtnState();
        }

        protected override object[] GetParams(弹框按钮 t)
        {
            // The same selected ID array is returned whichever button closed the dialog.
            return new object[] { mSelectPlayers.ToArray() };
        }
    }
}
