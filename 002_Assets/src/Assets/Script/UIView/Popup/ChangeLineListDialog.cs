/*
 * A dropdown for switching the player to another server line. SetParam places it under a given
 * widget, requests the line list from the server and publishes Inst. OnUpdateList refills the
 * table from the reply. OnItemOpt then rates each line's load and maps each row's toggle to its
 * line ID. OnSelectLine closes the dropdown on a repeat pick or while the player is in ring state.
 * Otherwise it confirms, and GetParams supplies the chosen line ID.
 */
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView.Main;
using Scrolling;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Script.UIView.Popup
{
    public class ChangeLineListDialog : PopupDialogView
    {
        /// <summary>
        /// Holds the player's current line once its row is added, and afterwards the last line
        /// picked. GetParams returns it on confirm.
        /// </summary>
        private int mLastSelectLineID;

        public ScrollTableView 列表;
        public UIWidget 底板;

        static public ChangeLineListDialog Inst = null;
        /// <summary>
        /// Filled by OnItemOpt and read by OnSelectLine to turn a clicked toggle into a line ID.
        /// </summary>
        private Dictionary<UIToggle, int> mLineList = new Dictionary<UIToggle, int>();

        protected override void SetParam(params object[] ps)
        {
            if (ps.Length == 1)
            {
                var parent = this.transform.parent;
                var w = ps[0] as UIWidget;
                this.transform.parent = w.transform;
                // The y offset puts the dialog below the widget with 10 units to spare. A 200-high
                // panel under a 40-high widget sits at -(200 + 40 + 10) / 2 = -125.
                this.transform.localPosition = new Vector3(0f, -(this.底板.height + w.height + 10) * 0.5f);

                // The reply reaches OnUpdateList, which is why Inst is published below.
                TcpIPNetwork.Inst.SendMessage(C2S_Msg_LockScreen<C2S_RequestLineList>.Create());

                this.transform.parent = parent;
            }

            Inst = this;
        }

        protected override bool InitView()
        {
            if (!base.InitView())
                return false;

            this.列表.OnItemOpt += this.OnItemOpt;

            return true;
        }

        public void OnUpdateList(int maxNum, List<TwoData<int, int>> nums)
        {
            this.列表.ClearItem();

            int lineID = LocalPlayer.Inst.InLineID;

            for (int i = 0; i < nums.Count; ++i)
            {
                // Each row carries the current line, the line capacity, the pair's First as the
                // line ID and its Second as the player count. These are the four values OnItemOpt
                // reads.
                this.列表.AddItem(lineID, maxNum, nums[i].First, nums[i].Second);
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (ps.Length != 4)
                            break;

                        int myLineID = (int)ps[0];
                        int lineMax = (int)ps[1];
                        int lineID = (int)ps[2];
                        int lineNum = (int)ps[3];
                        换线类型 status = 换线类型.max;
                        // Load ratio bands: below 0.6 is 流畅, below 0.8 is 一般, and anything else is
                        // 繁忙. For example, 90 of 150 gives 0.6, which falls in 一般. A lineMax of 0
                        // gives infinity or NaN, and both fall to 繁忙.
                        float p = (float)lineNum / lineMax;
                        if (p < 0.6f)
                        {
                            status = 换线类型.流畅;
                        }
                        else if (p < 0.8f)
                        {
                            status = 换线类型.一般;
                        }
                        else
                        {
                            status = 换线类型.繁忙;
                        }
                        var widget = item.GetComponentInChildren<ChangeLineItem>();
                        widget.SetParams(lineID, status);

                        var toggle = item.GetComponent<UIToggle>();
                        mLineList.Add(toggle, lineID);
                        // Seeds the last selection with the current line, so picking that line
                        // again only closes the dialog.
                        if (lineID == myLineID)
                        {
                            mLastSelectLineID = lineID;
                        }
                    }
                    break;
            }
        }

        public void OnSelectLine()
        {
            // Ignores the toggle that is being switched off.
            if (!UIToggle.current.value)
                return;

            //判断是否在擂台状态, 如果是擂台状态, 则不给换线了
            if (LocalPlayer.Inst.InRingState)
            {
                OnClose();
                return;
            }

            // Toggles not registered by OnItemOpt are ignored.
            if (mLineList.ContainsKey(UIToggle.current) == false)
                return;

            int lineID = mLineList[UIToggle.current];

            // The new line is stored before OnConfirm so that GetParams returns it.
            if (mLastSelectLineID != lineID)
            {
                mLastSelectLineID = lineID;
                this.OnConfirm();
                return;
            }
            else
            {
                OnClose();
            }
        }

        protected override object[] GetParams(弹框按钮 t)
        {
            if (t == 弹框按钮.确认)
            {
                // The confirm parameters carry only the chosen line ID. Other buttons fall back to
                // the base parameters.
                return new object[]{mLastSelectLineID};
            }
            return base.GetParams(t);
        }

        public override void OnClose()
        {
            // Cleared first so that a reply arriving after closing does not reach this dialog
            // through Inst.
            Inst = null;
            base.OnClose();
        }
    }
}
