/*
 * A channel picker for the chat view, offering world and current-channel toggles plus a grid of
 * private-chat targets. InitView selects the toggle that matches the current send channel. It then
 * sizes the grid's clip region, background, collider, divider and title from the number of private
 * names, up to three columns, and adds one row per name. OnSelected forwards the chosen channel
 * and target to the chat main view and closes when the choice changed. OnClose tells the chat main
 * view, when one exists, that the selector closed.
 */
using UnityEngine;
using Scrolling;
using Assets.Script.UIView.Chat;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;
using System;

namespace Assets.Script.UIView.Popup
{
    public class ChatChannelDialog : PopupDialogView
    {
        public ScrollTableView 列表;
        public UIWidget 底板1;
        public UIWidget 底板2;
        public UIToggle 世界;
        public UIToggle 当前;
        public UIWidget 分割线1;
        public UIWidget 分割线2;
        public UILabel 私聊标题;
        public int 单元宽度;

        static public ChatChannelDialog mInst = null;
        static public ChatChannelDialog Inst { get { return mInst; } }

        private float mGridOffsetX;
        private UIWidget mDraggableWidget;
        protected override bool InitView()
        {
            if (!base.InitView())
                return false;

            this.mDraggableWidget = this.列表.GetComponent<UIWidget>();
            // Starts at zero width. OnItemOvered widens it once rows exist.
            this.mDraggableWidget.width = 0;

            this.列表.OnItemOpt += OnItemOpt;
            this.列表.OnItemOvered += OnItemOvered;

            switch (SharedChatMessages.选中发言频道)
            {
                case 聊天频道.世界:
                    this.世界.value = true;
                    break;
                case 聊天频道.当前:
                    this.当前.value = true;
                    break;
            }

            // The starting x of the grid's parent, used as the base when the grid is recentered
            // for fewer than three names.
            this.mGridOffsetX = this.列表.transform.parent.localPosition.x;

            var pravityList = SharedChatMessages.Inst.PravityNameList;
            // Row count is the ceiling of the name count divided by 3, so 7 names give 2 + 1 = 3
            // rows. Zero names take the branch that hides the private section.
            var line = pravityList.Count / 3;
            line += pravityList.Count % 3 > 0 ? 1 : 0;

            if (line > 0)
            {
                if (line > 3)
                {
                    line = 3;
                }

                var lpos = this.分割线1.transform.localPosition;
                float w = 0;
                var pos = this.列表.transform.parent.localPosition;
                // Three or more names fill all three columns at the starting x. Fewer names shift
                // the grid left by half a cell per missing column: 2 names with 单元宽度 80 give a
                // width of 160 and an x offset of -40.
                if (pravityList.Count / 3 > 0)
                {
                    w = 单元宽度 * 3;
                    pos.x = this.mGridOffsetX;
                }
                else
                {
                    w = pravityList.Count * 单元宽度;
                    pos.x = this.mGridOffsetX - (3 - pravityList.Count) * 单元宽度 * 0.5f;
                }
                this.列表.transform.parent.localPosition = pos;

                var panel = 列表.TablePanel;
                var region = panel.baseClipRegion;
                // The clip region's z is its width, so only the filled columns show.
                region.z = w;
                panel.baseClipRegion = region;

                // The background runs from its origin to the first divider's x, plus the grid
                // width, plus a 15 margin. The collider is then resized and recentered at half
                // that width so the clickable area matches.
                this.底板2.width = (int)(lpos.x + w + 15);

                var boxCollider = this.底板2.collider as BoxCollider;
                boxCollider.size = new Vector3(this.底板2.width, this.底板2.height);
                boxCollider.center = new Vector3(this.底板2.width * 0.5f, 0f);

                this.分割线2.width = this.底板2.width - 15;

                var cpos = this.私聊标题.transform.localPosition;
                // Places the private-chat title relative to half the background width and the
                // title's own width.
                cpos.x = this.底板2.width * 0.5f + this.私聊标题.width - 20f;
                this.私聊标题.transform.localPosition = cpos;

                this.私聊标题.gameObject.SetActive(true);
                this.分割线1.gameObject.SetActive(true);
            }
            else
            {
                // With no private names the section is hidden, the clip width is zeroed and the
                // background stops 5 units past the first divider.
                this.私聊标题.gameObject.SetActive(false);
                this.分割线1.gameObject.SetActive(false);

                var panel = 列表.TablePanel;
                var region = panel.baseClipRegion;
                region.z = 0;
                panel.baseClipRegion = region;

                var lpos = this.分割线1.transform.localPosition;
                this.底板2.width = (int)(lpos.x + 5);

                var boxCollider = this.底板2.collider as BoxCollider;
                boxCollider.size = new Vector3(this.底板2.width, this.底板2.height);
                boxCollider.center = new Vector3(this.底板2.width * 0.5f, 0f);

                this.分割线2.width = this.底板2.width - 15;
            }
            

            // Each row gets its list index and name, the two values OnItemOpt expects.
            for (int i = 0; i < pravityList.Count; ++i)
            {
                this.列表.AddItem(i, pravityList[i]);
            }

            return true;
        }

        protected override void SetParam(params object[] ps)
        {
            if (ps.Length == 1)
            {
                // Shifts the anchor's local position by half of 底板1's size. A 200x100 底板1 adds
                // (100, 50).
                var anchor = ps[0] as UIAnchor;

                var pos = anchor.transform.localPosition;
                pos.x += this.底板1.width * 0.5f;
                pos.y += this.底板1.height * 0.5f;

                this.transform.localPosition = pos;
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        if (ps.Length == 2)
                        {
                            int idx = (int)ps[0];
                            string name = ps[1] as string;
                            var chatWidget = item.GetComponent<ChatChannelItem>();
                            chatWidget.SetParams(idx, name);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// When the row set changes, the draggable widget takes the width of up to three cells.
        /// With no names it keeps its previous width.
        /// </summary>
        private void OnItemOvered(bool changed, ref bool resetScrollPos)
        {
            if (changed)
            {
                var pravityList = SharedChatMessages.Inst.PravityNameList;
                if (pravityList.Count >= 3)
                {
                    this.mDraggableWidget.width = 单元宽度 * 3;
                }
                else if (pravityList.Count >= 2)
                {
                    this.mDraggableWidget.width = 单元宽度 * 2;
                }
                else if (pravityList.Count >= 1)
                {
                    this.mDraggableWidget.width = 单元宽度 * 1;
                }
            }
        }

        public void OnSelected()
        {
            // Ignores the toggle that is being switched off.
            if (!UIToggle.current.value)
                return;

            var chatWidget = UIToggle.current.GetComponent<ChatChannelItem>();

            if (null != chatWidget)
            {
                var lastChatChannel = SharedChatMessages.选中发言频道;
                var lastChatPravity = SharedChatMessages.选中私聊对象;

                if (null != UISingleViewFadePanel<ChatMainView>.Inst)
                {
                    // Forwarded before the close check, so the chat view learns of every
                    // selection, including unchanged ones.
                    UISingleViewFadePanel<ChatMainView>.Inst.OnSendChannelChanged(chatWidget.选中频道, chatWidget.选中对象列表索引);
                }

                // Closes only when the channel changed, or when a private target with a different
                // index was picked. Reselecting the same choice leaves the dialog open.
                if (chatWidget.选中频道 != lastChatChannel 
                    || (chatWidget.选中频道 == 聊天频道.私聊 && (chatWidget.选中对象列表索引 != lastChatPravity)))
                {
                    this.OnClose();
                }
            }
            else
            {
                // A toggle without a ChatChannelItem closes the dialog without forwarding any
                // selection.
                this.OnClose();
            }
        }

        public override void OnClose()
        {
            if (null != UISingleViewFadePanel<ChatMainView>.Inst)
            {
                UISingleViewFadePanel<ChatMainView>.Inst.OnChannelSelViewClose();
            }
            
            base.OnClose();
        }
    }
}
