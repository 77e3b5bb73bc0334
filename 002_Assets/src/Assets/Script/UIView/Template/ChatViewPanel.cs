/*
 * A chat panel that sends typed messages and shows incoming ones. SetParams sets the send channel,
 * panel size, channel filter and send-button variant, and for private chat also the target.
 * OnSendChat reads and clears the input, turns "/name text" into a private message and sends a
 * C2S_Chat through TcpIPNetwork. OnChatOutput appends messages on channels in 显示频道, dropping the
 * oldest when limited, then scrolls. The emoticon methods append "[/code]" tokens and reset the
 * picker toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Script.Text;
using Assets.Script.UIView.Chat;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.UIView.Control;

namespace Assets.Script.UIView.Template
{
    public class ChatViewPanel : UIViewFadePanel
    {
        public GridLayoutView 底板;
        public UIInput 输入框;
        public ChatRichTextView 显示内容;
        public List<频道筛选> 显示频道 = new List<频道筛选>();
        public 聊天频道 发送频道 = 聊天频道.max;
        public string 私聊对象ID = string.Empty;
        public string 私聊对象名 = string.Empty;
        public ScrollViewport 滚动视图;
        public UIWidget 内容滚动覆盖;
        public UIWidget 发送按钮大;
        public UIWidget 发送按钮小;
        public GridItem 发送按钮区;
        public UIToggle 表情按钮;

        protected override bool InitView()
        {
            if (!base.InitView())
                return false;
            
            return true;
        }

        public void SetParams(聊天频道 c, Vector2 size, params object[] ps)
        {
            发送频道 = c;
            底板.width = (int)size.x;
            底板.height = (int)size.y;
            // Expected ps layout: [0] the filter list, [1] a bool selecting the small send button
            // when true, and [2] and [3] the private target's ID and name. The target is read only
            // for 私聊 with exactly four params. The button area is 10 wider than the visible
            // button.
            if (ps.Length >= 2 && ps[0] is List<频道筛选>)
            {
                显示频道 = ps[0] as List<频道筛选>;
                if (ps[1] is bool)
                {
                    if ((bool)ps[1]) //双聊
                    {
                        发送按钮大.transform.parent.gameObject.SetActive(false);
                        发送按钮小.transform.parent.gameObject.SetActive(true);
                        发送按钮区.RealWidth = 发送按钮小.width + 10;
                    }
                    else //单聊
                    {
                        发送按钮小.transform.parent.gameObject.SetActive(false);
                        发送按钮大.transform.parent.gameObject.SetActive(true);
                        发送按钮区.RealWidth = 发送按钮大.width + 10;
                    }
                }
            }
            if (发送频道 == 聊天频道.私聊 && ps.Length == 4)
            {
                私聊对象ID = ps[2] as string;
                私聊对象名 = ps[3] as string;
            }
        }

        void OnSendChat()
        {
            if ((聊天频道.max == 发送频道) || (null == 输入框) || string.IsNullOrEmpty(输入框.value) )
                return;
            string pcUnitID = 私聊对象ID;
            string pcName = 私聊对象名;
            聊天频道 channel = 发送频道;
            string message = 输入框.value;
            // The input is cleared before validation, so a private message that is later dropped
            // for lacking a target is also cleared.
            输入框.value = string.Empty;
            // "/name text" sends a private message by name. For "/abc hi" the space is at index 4,
            // so pcName becomes "abc", the message becomes "hi", the ID is emptied and the channel
            // becomes 私聊. Requiring the space past index 1 keeps the name non-empty.
            if (message[0] == '/' && message.Length > 4 && message.IndexOf(' ') > 1)
            {
                int index = message.IndexOf(' ');
                pcName = message.Substring(1, index - 1);
                pcUnitID = string.Empty;
                message = message.Substring(index + 1);
                channel = 聊天频道.私聊;
            }
            else if (发送频道 == 聊天频道.私聊)
            {
                // With a known ID the name is blanked, so the ID alone identifies the target. With
                // neither an ID nor a name nothing is sent.
                if(!string.IsNullOrEmpty(pcUnitID))
                    pcName = string.Empty;
                else if(string.IsNullOrEmpty(pcUnitID) && string.IsNullOrEmpty(pcName))
                        return;
            }
            TcpIPNetwork.Inst.SendMessage(C2S_Chat.Create(channel, pcUnitID, pcName, message, string.Empty, null));
        }

        void OnOpenChatView()
        {
            // Opens the full chat view with a clear fade-in background.
            ChatMainView chatMainView = UIHlp.SharedUIViewData.LoadUIViewRes<ChatMainView>(UIHlp.界面类型.聊天界面);
            chatMainView.淡入背景色 = Color.clear;
        }

        public void OnChatOutput(ChatMessage msg, bool limited)
        {
            if (null == 显示内容)
                return;
            // Messages on channels not in this panel's filter are ignored.
            if (!显示频道.Contains(msg.Channel))
                return;
            if(limited) //最大限制内容
                显示内容.RemoveFirstChatMsg();
            显示内容.AddChatMsg(msg);
            滚动视图.ResetPosition();
            // After the reset, the large negative offset pushes the view to its limit along
            // 内容锚定方向, measured against the content's current bounds.
            滚动视图.Scroll(-99999.0f, 显示内容.Bounds.size, 显示内容.内容锚定方向);
        }

        public void AddEmoticon(string emot)
        {
            // The code is appended to the end of the input, not at the cursor.
            输入框.value += "[/" + emot + "]";
        }

        public void OnEmoticonViewClose()
        {
            // Releases the emoticon toggle so it matches the closed picker.
            表情按钮.value = false;
        }
    }
}
