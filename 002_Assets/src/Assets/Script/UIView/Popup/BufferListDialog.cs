/*
 * Lists the local player's buffs in a scroll table and closes itself once none remain. InitView
 * hooks the table's item callback and fills the table through OnRefushUI, which rebuilds the list
 * from LocalPlayer.Inst.BufferList on every call. The callback hands each added row's index and
 * buff data to its BufferItem. Inst is set in Awake and cleared in DestroyImpl.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Scrolling;
using Assets.Script.UIView.Skill;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class BufferListDialog : PopupDialogView
    {
        public ScrollTableView 列表;

        static public BufferListDialog Inst = null;

        void Awake()
        {
            Inst = this;
        }

        protected override bool InitView()
        {
            if (!base.InitView())
                return false;

            this.列表.OnItemOpt += this.OnItemOpt;

            this.OnRefushUI();

            return true;
        }

        public override bool OnRefushUI(params object[] ps)
        {
            // Cleared before refilling so repeated refreshes do not duplicate rows. An empty buff
            // list closes the dialog instead.
            this.列表.ClearItem();

            var list = LocalPlayer.Inst.BufferList;

            if (list.Count > 0)
            {
                foreach (var buf in list.Values)
                {
                    // Passes the buff's gid and the buff itself, the two values OnItemOpt expects
                    // in ps.
                    this.列表.AddItem(buf.gid, buf);
                }
            }
            else
            {
                this.OnClose();
            }

            return true;
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        // Rows with any other payload size receive no data.
                        if (ps.Length != 2)
                            break;

                        int idx = (int)ps[0];
                        var data = ps[1] as PlayerBufferData;

                        var trumpetItem = item.GetComponentInChildren<BufferItem>();
                        trumpetItem.SetParams(idx, data);
                    }
                    break;
            }
        }

        protected override void DestroyImpl()
        {
            base.DestroyImpl();
            Inst = null;
        }
    }
}
