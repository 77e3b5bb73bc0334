/*
 * Extends the shared input handling for chat: item links and emoticon tags are appended to the
 * text, and each item link is tracked in three index-aligned lists (bag, item, position). An edit
 * that breaks a link removes the whole link and its entries, ClearInput empties everything, and
 * OnSender packs the tracked items with the text for ChatMainView to send. OnPrivateChat writes
 * the '/name ' prefix that ChatMainView parses when sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Logic.ViewModels;
using Assets.Script.UIHlp;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;

namespace Assets.Script.UIView.Chat
{
    public class ChatInputManager : InputManagerViewModel
    {
        /// <summary>
        /// Each entry is (start offset in the input, length of the link text) for the item at the
        /// same index in the other two lists; all three must stay the same length.
        /// </summary>
        private List<TwoData<int, int>> mSendItemPosList = new List<TwoData<int, int>>();
        private List<BagType> mSendItemBagList = new List<BagType>();
        private List<ItemBaseData> mSendItemList = new List<ItemBaseData>();

        public void AddItem(BagType bg, ItemBaseData data)
        {
            // The link starts at the current end of the text: with input "hi" and a 12-character
            // link, the entry is (2, 12).
            int amount = mInputUIView.value.Length;
            ItemLuaTable.ValDesc item = ItemLuaTable.Inst[data.id];
            var ct = data.ChatText(item.QualityColorHTTPStr, false);
            int mul = ct.Length;
            mSendItemBagList.Add(bg);
            mSendItemList.Add(data);
            mSendItemPosList.Add(new TwoData<int, int>(amount, mul));
            // Encoding is turned on so the colour markup in the link text renders.
            mInputUIView.label.supportEncoding = true;
            mInputUIView.value += ct;
        }

        public void AddEmoticon(string name)
        {
            mInputUIView.value += ("[/" + name + "]");
        }

        public void ClearInput()
        {
            mSendItemPosList.Clear();
            mSendItemBagList.Clear();
            mSendItemList.Clear();
            mInputUIView.value = string.Empty;
        }

        protected override void OnInputValueChanged(string oldValue, string newValue)
        {
            int remove = 0;
            // The index advances only when an item is kept, since RemoveAt shifts the next item
            // into slot i.
            for (int i = 0; i < mSendItemList.Count; )
            {
                ItemLuaTable.ValDesc item = ItemLuaTable.Inst[mSendItemList[i].id];
                var ct = mSendItemList[i].ChatText(item.QualityColorHTTPStr, false);
                // A link that no longer appears whole is cut out of the previous text in full, and
                // that text becomes the value written back; each kept item's recorded values are
                // reduced by the total length removed so far.
                if (!newValue.Contains(ct))
                {
                    remove += ct.Length;
                    oldValue = oldValue.Replace(ct, string.Empty);
                    newValue = oldValue;
                    mSendItemBagList.RemoveAt(i);
                    mSendItemPosList.RemoveAt(i);
                    mSendItemList.RemoveAt(i);
                }
                else
                {
                    mSendItemPosList[i].First -= remove;
                    mSendItemPosList[i].Second -= remove;
                    ++i;
                }
            }
            mInputUIView.value = newValue;
        }

        public void OnPrivateChat(string name)
        {
            mInputUIView.isSelected = true;
            if (!String.IsNullOrEmpty(name))
            {
                mInputUIView.value = "/" + name + " " + mInputUIView.value;
            }
            else
            {
                mInputUIView.value = "/ " + mInputUIView.value;
            }
        }

        public void OnSender()
        {
            var list = new List<ChatItem>();
            for (int i = 0; i < mSendItemList.Count; ++i)
            {
                list.Add(
                    new ChatItem((byte)mSendItemBagList[i], mSendItemList[i].index, (short)mSendItemPosList[i].First));
            }
            UISingleViewFadePanel<ChatMainView>.Inst.OnSenderChat(mInputUIView.value, list.ToArray());
        }

        public override void OnInputSubmit(string value)
        {
            mInputUIView.value = value;
        }
    }
}
