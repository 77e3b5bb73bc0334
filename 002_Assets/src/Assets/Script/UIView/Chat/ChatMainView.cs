/*
 * Runs the chat window as a single fading panel. It listens to the filter toggles and to the
 * shared message store, rebuilding or appending to the output for the selected filter. Sending
 * goes through OnSenderChat, which treats a leading '/name ' as a private message and otherwise
 * uses the selected send channel. The two OnSendChannelChanged overloads and DoPravityChat set up
 * the private target. OnSendItem opens the window with an item link and remembers views to return
 * to on close.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Popup;

namespace Assets.Script.UIView.Chat
{
    public class ChatMainView : UISingleViewFadePanel<ChatMainView>
    {
        public ChatInputManager 聊天输入;
        public ChatRichTextView 聊天输出;

        public UILabel 发送频道;

        public UIAnchor 表情锚点;
        public UIAnchor 频道锚点;

        public GameObject 私聊角标;

        private UIToggle mNowChannelToggle;

        private UIToggle mEmoticonToggle;

        /// <summary>
        /// Static, so views added by OnSendItem outlive any one instance until OnClose calls
        /// OnGoBack on them and clears the list.
        /// </summary>
        private static List<UIBaseView> mBackViews = new List<UIBaseView>();

        protected override bool InitView()
        {
            if (!base.InitView())
            {
                return false;
            }

            var cs = GetComponentsInChildren<ChatChannelViewModel>();

            for (int i = 0; i < cs.Length; ++i)
            {
                cs[i].OnChannelSelected += OnViewChannelChanged;
            }

            AutoSingleT<SharedChatMessages>.Inst.OnChatOutput += OnChatOutput;

            // Re-applies the saved send channel and private target from the shared static state
            // when the view is set up.
            OnSendChannelChanged(SharedChatMessages.选中发言频道, SharedChatMessages.选中私聊对象);

            return true;
        }

        public void OnEmoticonToggle()
        {
            // The toggle is taken from UIToggle.current on the first callback; OnEmoticonViewClose
            // relies on this having happened.
            if (null == mEmoticonToggle)
            {
                mEmoticonToggle = UIToggle.current;
            }
            if(mEmoticonToggle.value)
            {
                PopupDialogView.Popup(弹框类型.聊天表情, 表情锚点);
            }
            else if (null != Popup.ChatEmoticonDialog.Inst)
            {
                Popup.ChatEmoticonDialog.Inst.OnClose();
            }
        }

        public void OnEmoticonViewClose()
        {
            mEmoticonToggle.value = false;
        }

        public void OnChannelSelBtnTigger()
        {
            PopupDialogView.Popup(弹框类型.聊天频道, 频道锚点);
        }

        public void OnChannelSelViewClose()
        {

        }

        private void OnViewChannelChanged(UIToggle sender, 频道筛选 channel)
        {
            // Reselecting the current toggle does nothing, so the output is not rebuilt.
            if (sender == mNowChannelToggle)
            {
                return;
            }

            if (channel == 频道筛选.私聊)
            {
                SharedChatMessages.HasNewPravityChat = false;
                OnUpdateNewPravityChatIcon();
            }

            mNowChannelToggle = sender;

            // The output is rebuilt from the store's messages for the chosen filter; a null list
            // leaves it empty.
            聊天输出.Clear();
            var msgLst = AutoSingleT<SharedChatMessages>.Inst[channel];
            if (null != msgLst)
            {
                for (int i = 0; i < msgLst.Length; ++i)
                {
                    聊天输出.AddChatMsg(msgLst[i]);
                }
            }

            SharedChatMessages.选中筛选频道 = channel;
        }

        private void OnChatOutput(ChatMessage msg, bool limited)
        {
            // Messages are shown only when a filter is selected and it is 综合 or equals the
            // message's channel.
            if (null == mNowChannelToggle)
            {
                return;
            }
            var cc = mNowChannelToggle.GetComponent<ChatChannelViewModel>();
            if (null == cc || (cc.频道 != 频道筛选.综合 && cc.频道 != msg.Channel))
            {
                return;
            }
            // When limited is set, the first shown line is dropped before the new one is added.
            if (limited)
            {
                聊天输出.RemoveFirstChatMsg();
            }
            聊天输出.AddChatMsg(msg);
        }

        // 改变发送的频道，当为私聊的时候需要填写私聊的对象
        public void OnSendChannelChanged(聊天频道 c, int privateID)
        {
            // For 私聊, privateID indexes the stored contacts; if none is there, the previous target
            // ID and name stay. The 发送频道 label and 选中发言频道 are left unchanged; the target is
            // written into the input as a '/name ' prefix instead.
            if (c == 聊天频道.私聊)
            {
                SharedChatMessages.选中私聊对象 = privateID;
                var target = AutoSingleT<SharedChatMessages>.Inst[privateID];
                if (null != target)
                {
                    SharedChatMessages.选中私聊对象ID = target.First;
                    SharedChatMessages.选中私聊对象名 = target.Second;
                }
                聊天输入.OnPrivateChat(SharedChatMessages.选中私聊对象名);
            }
            else
            {
                发送频道.text = c.ToString();
                SharedChatMessages.选中发言频道 = c;
            }
        }

        // 改变发送频道，这边只有联系人为空，一般是请求加好友发送私聊时使用
        public void OnSendChannelChanged(聊天频道 c, string targetID, string targetName)
        {

            if (c == 聊天频道.私聊)
            {
                // With only an ID, the name comes from the PlayerManager and keeps its previous
                // value if no such player is found; with only a name, the previous ID stays.
                if (string.IsNullOrEmpty(targetID) && string.IsNullOrEmpty(targetName))
                {
                    SharedChatMessages.选中私聊对象ID = string.Empty;
                    SharedChatMessages.选中私聊对象名 = string.Empty;
                }
                else if (string.IsNullOrEmpty(targetName))
                {
                    SharedChatMessages.选中私聊对象ID = targetID;
                    var p = AutoSingleT<PlayerManager>.Inst.FindPlayer(targetID);
                    if (null != p)
                    {
                        SharedChatMessages.选中私聊对象名 = p.ActorName;
                    }
                }
                else if (string.IsNullOrEmpty(targetID))
                {
                    SharedChatMessages.选中私聊对象名 = targetName;
                }
                else
                {
                    SharedChatMessages.选中私聊对象ID = targetID;
                    SharedChatMessages.选中私聊对象名 = targetName;
                }
                聊天输入.OnPrivateChat(SharedChatMessages.选中私聊对象名);
            }
            else
            {
                发送频道.text = c.ToString();
                SharedChatMessages.选中发言频道 = c;
            }
        }

        public void DoPravityChat(string actorID, string actorName, string msg)
        {
            var pravityList = AutoSingleT<SharedChatMessages>.Inst.PravityIDList;
            TwoData<string, string> channelTarget = null;
            int idx = 0;
            // idx ends as the matching contact's position, so the index overload can select it;
            // with no match the ID/name overload is used.
            for (; idx < pravityList.Count; ++idx)
            {
                if (pravityList[idx] == actorID)
                {
                    channelTarget = AutoSingleT<SharedChatMessages>.Inst[idx];
                    break;
                }
            }
            if (null != channelTarget)
            {
                OnSendChannelChanged(聊天频道.私聊, idx);
            }
            else
            {
                OnSendChannelChanged(聊天频道.私聊, actorID, actorName);
            }
            if (!string.IsNullOrEmpty(msg))
            {
                OnSenderChat(msg);
            }
        }

        public static void OnSendItem(BagType bg, ItemBaseData data, params UIBaseView[] vs)
        {
            // Views passed here are called back with OnGoBack when the chat window closes.
            if (null != vs && vs.Length > 0)
            {
                mBackViews.AddRange(vs);
            }

            var ui = SharedUIViewData.LoadUIViewRes<ChatMainView>(界面类型.聊天界面);
            ui.聊天输入.AddItem(bg, data);
        }

        public void OnSenderChat(string value)
        {
            OnSenderChat(value, null);
        }

        public void OnSenderChat(string value, ChatItem[] items)
        {
            // Nothing is sent with no filter toggle selected or empty text.
            if (null == mNowChannelToggle || null == value || value.Length <= 0)
            {
                return;
            }

            var cc = mNowChannelToggle.GetComponent<ChatChannelViewModel>();
            if (null == cc)
            {
                return;
            }

            string targetID = string.Empty;
            string targetName = string.Empty;

            // Example: "/Bob hello" has its first space at 4, so the name is "Bob" and "hello" is
            // sent privately. Text of four characters or fewer, or with no space, goes out
            // unchanged on the send channel.
            if (value[0] == '/' && value.Length > 4)
            {
                int pos = value.IndexOf(' ');
                if(pos > 0)
                {
                    string typedName = value.Substring(1, pos - 1);
                    // A typed name different from the current target clears the ID and looks it up
                    // among stored contacts by name; an unknown name is sent with an empty ID.
                    if (typedName != SharedChatMessages.选中私聊对象名)
                    {
                        SharedChatMessages.选中私聊对象ID = string.Empty;
                        var ids = AutoSingleT<SharedChatMessages>.Inst.PravityIDList;
                        for (int i = 0; i < ids.Count; ++i)
                        {
                            var t = AutoSingleT<SharedChatMessages>.Inst[i];
                            if (null != t && t.Second == typedName)
                            {
                                SharedChatMessages.选中私聊对象ID = t.First;
                                break;
                            }
                        }
                    }
                    SharedChatMessages.选中私聊对象名 = typedName;
                    value = value.Substring(pos + 1);

                    targetID = SharedChatMessages.选中私聊对象ID;
                    targetName = SharedChatMessages.选中私聊对象名;
                    AutoSingleT<SharedChatMessages>.Inst.RecordPrivateChat(targetID, targetName);

                    AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                        C2S_Msg_NoLock<C2S_Chat>.Create(聊天频道.私聊, targetID, targetName, value,string.Empty, items));

                    // ClearInput also drops the tracked item links along with the text.
                    聊天输入.ClearInput();
                    return;
                }
            }

            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                C2S_Msg_NoLock<C2S_Chat>.Create(SharedChatMessages.选中发言频道, targetID, targetName, value, string.Empty, items));

            聊天输入.ClearInput();
        }

        public void AddEmoticon(string emot)
        {
            聊天输入.AddEmoticon(emot);
        }

        public void OnUpdateNewPravityChatIcon()
        {
            // The private-chat badge mirrors the shared HasNewPravityChat flag.
            私聊角标.SetActive(SharedChatMessages.HasNewPravityChat);
        }

        public override void OnClose()
        {
            // Unsubscribes from the shared store before fading out, then sends each remembered
            // view back and empties the list.
            AutoSingleT<SharedChatMessages>.Inst.OnChatOutput -= OnChatOutput;

            for (int i = 0; i < mBackViews.Count; ++i)
            {
                if (null != mBackViews[i])
                {
                    mBackViews[i].OnGoBack();
                }
            }
            mBackViews.Clear();

            FadeOut();
        }
    }
}
