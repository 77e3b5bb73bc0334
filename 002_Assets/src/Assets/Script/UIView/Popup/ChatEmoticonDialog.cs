/*
 * An emoticon picker popup. SetParam positions it from an anchor and fills the table with one row
 * per EmoticonLuaTable entry, each carrying the emoticon's name, format and frame rate. OnItemOpt
 * hands these values to the row's ChatEmoticonItem. OnClose notifies at most one open view: the
 * first found among the chat main view, the copy-scene room view and the two item-assignment
 * views.
 */
using UnityEngine;
using Scrolling;
using Assets.Script.UIView.CopyScene;
using Assets.Script.UIView.Chat;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.UIView.Popup
{
    public class ChatEmoticonDialog : PopupDialogView
    {
        public ScrollTableView 列表;
        public UIWidget 底板;

        static public ChatEmoticonDialog mInst = null;
        static public ChatEmoticonDialog Inst { get { return mInst; } }

        protected override bool InitView()
        {
            if (!base.InitView())
                return false;

            // Published once the base view has initialized successfully.
            mInst = this;
            this.列表.OnItemOpt += OnItemOpt;

            return true;
        }

        protected override void SetParam(params object[] ps)
        {
            if (ps.Length == 1)
            {
                var anchor = ps[0] as UIAnchor;

                var pos = anchor.transform.localPosition;
                // Offsets the anchor's local position by half of 底板's width and height.
                pos.x += this.底板.width * 0.5f;
                pos.y += this.底板.height * 0.5f;

                this.transform.localPosition = pos;

                var emoticons = EmoticonLuaTable.Inst.Datas;
                // Rows follow the dictionary's key enumeration order, and each row passes the
                // three values OnItemOpt expects.
                foreach (var emoticonKey in emoticons.Keys)
                {
                    this.列表.AddItem(emoticons[emoticonKey].Name, emoticons[emoticonKey].Format, emoticons[emoticonKey].FPS);
                }
            }
        }

        private void OnItemOpt(int index, TableItemOpt opt, GameObject item, params object[] ps)
        {
            switch (opt)
            {
                case TableItemOpt.add:
                case TableItemOpt.insert:
                    {
                        // Rows with any other payload size stay unset.
                        if (ps.Length == 3)
                        {
                            string name = ps[0] as string;
                            string format = ps[1] as string;
                            int fps = (int)ps[2];
                            var chatWidget = item.GetComponent<ChatEmoticonItem>();
                            chatWidget.SetParams(name, format, fps);
                        }
                    }
                    break;
            }
        }

        public override void OnClose()
        {
            // The views are checked in a fixed order, so when several are open only the first one
            // found is told the picker closed.
            if (null != UISingleViewFadePanel<ChatMainView>.Inst)
            {
                UISingleViewFadePanel<ChatMainView>.Inst.OnEmoticonViewClose();
            }
            else if (null != UISingleViewFadePanel<CopySceneRoomView>.Inst)
            {
                UISingleViewFadePanel<CopySceneRoomView>.Inst.OnEmoticonViewClose();
            }
            else if (null != UISingleViewFadePanel<ItemAssigningLeaderView>.Inst)
            {
                UISingleViewFadePanel<ItemAssigningLeaderView>.Inst.OnEmoticonViewClose();
            }
            else if (null != UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst)
            {
                UISingleViewFadePanel<ItemAssigningCastDiceView>.Inst.OnEmoticonViewClose();
            }
            base.OnClose();
        }
    }
}
