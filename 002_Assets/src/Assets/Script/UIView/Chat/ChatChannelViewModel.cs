/*
 * Ties a chat filter toggle to a 频道筛选 value, starting it active when that value is the shared
 * 选中筛选频道 and raising OnChannelSelected when it is switched on.
 */
using UnityEngine;
using Assets.Script.UIHlp;
using Assets.Script.Shared;
using Assets.Script.Network.TcpIP;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.Tools;

namespace Assets.Script.UIView.Chat
{
    public class ChatChannelViewModel : MonoBehaviour
    {
        private UIToggle mToggle;

        public 频道筛选 频道 = 频道筛选.max;

        public delegate void TiggerEvent(UIToggle sender, 频道筛选 channel);
        public event TiggerEvent OnChannelSelected;

        void Awake()
        {
            mToggle = GetComponent<UIToggle>();
            mToggle.startsActive = 频道 == SharedChatMessages.选中筛选频道;
        }

        void Start()
        {

        }

        public void OnTigger()
        {
            // Only the toggle turning on raises the event, so a toggle being switched off reports
            // nothing.
            if (!mToggle.value)
            {
                return;
            }

            if (null != OnChannelSelected)
            {
                OnChannelSelected(mToggle, 频道);
            }
        }
    }
}
