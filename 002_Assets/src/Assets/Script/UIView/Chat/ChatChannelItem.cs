/*
 * Fills one chat channel list entry, naming it after the stored private-chat contact at idx when
 * there is one and checking its toggle when that contact is the selected private target.
 */
using UnityEngine;
using Assets.Script.Tools;
using Assets.Script.Shared;

namespace Assets.Script.UIView.Chat
{
    public class ChatChannelItem : MonoBehaviour
    {
        public UIToggle 选中;
        public UILabel 名字;

        public Text.聊天频道 选中频道 = Text.聊天频道.max;
        /// <summary>
        /// Stays -1 unless SetParams found a stored contact at the given index.
        /// </summary>
        public int 选中对象列表索引 = -1;

        public void SetParams(int idx, string name)
        {
            var sel = AutoSingleT<SharedChatMessages>.Inst[idx];
            if (null != sel)
            {
                选中对象列表索引 = idx;
                名字.text = sel.Second;
            }
            else
            {
                名字.text = name;
            }

            if (SharedChatMessages.选中发言频道 == Text.聊天频道.私聊
                && idx == SharedChatMessages.选中私聊对象)
            {
                选中.value = true;
            }
        }
    }
}
