/*
 * Shows one game server in a server list. SetData stores the server info, writes its number and
 * name, and switches the state indicators to match the server state. Selection only recolors the
 * two labels: Selected applies 选中后文字颜色, and DeSelect restores the color the name label had when
 * Awake ran. SetData ends by deselecting, so a reused item never keeps its highlight.
 */
using Assets.Script;
using Assets.Script.Logic.Models;
using Assets.Script.Network;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.UIHlp;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using UnityEngine;

namespace Assets.Script.UIView.Login
{
    public class ServerInfoItemView : MonoBehaviour
    {
        public UILabel 服务器编号;

        public UILabel 服务器名;

        public GameObject 流畅状态;

        public GameObject 拥挤状态;

        public GameObject 火爆状态;

        public GameObject 维护状态;

        public GameObject 维护蒙版;

        /// <summary>
        /// Item被选中后改变的文字颜色
        /// </summary>
        public Color 选中后文字颜色 = Color.magenta;

        /// <summary>
        /// Holds the name label's color as captured in Awake; DeSelect restores both labels to it.
        /// </summary>
        private Color mFontColor = Color.white;

        /// <summary>
        /// 服务器状态
        /// </summary>
        private 服务器状态 mState = 服务器状态.max;

        /// <summary>
        /// Stays -1 until SetData runs.
        /// </summary>
        private int mServerID = -1;

        /// <summary>
        /// 服务器信息
        /// </summary>
        private GameServerInfo mServerInfo;

        public 服务器状态 State
        {
            get { return mState; }
        }

        public int ServerID
        {
            get
            {
                return mServerID;
            }
        }

        public GameServerInfo ServerInfo
        {
            get
            {
                return mServerInfo;
            }
        }

        private void Awake()
        {
            mFontColor = 服务器名.color;
        }


        public void SetData(GameServerInfo info)
        {
            mState = info.serverState;
            mServerID = info.serverId;
            mServerInfo = info;

            string tmpServerNum = string.Empty;
            // A server id of 99 is displayed as 1; every other id is shown as it is.
            if (info.serverId == 99)
            {
                tmpServerNum = "1";
            }
            else
            {
                tmpServerNum = info.serverId.ToString();
            }
            服务器编号.text = tmpServerNum;

            服务器名.text = info.serverName;
            // 判断类型
            switch (mState)
            {
                // Each case hides the other indicators and shows its own, and the null checks let
                // any indicator be left unassigned. A state with no case, such as the default max,
                // leaves the indicators as they were.
                case 服务器状态.火爆:
                    if (null != 流畅状态)
                    {
                        流畅状态.SetActive(false);
                    }
                    if (null != 拥挤状态)
                    {
                        拥挤状态.SetActive(false);
                    }
                    if (null != 维护状态)
                    {
                        维护状态.SetActive(false);
                    }
                    if (null != 维护蒙版)
                    {
                        维护蒙版.SetActive(false);
                    }
                    if (null != 火爆状态)
                    {
                        火爆状态.SetActive(true);
                    }
                    break;
                case 服务器状态.拥挤:
                    if (null != 流畅状态)
                    {
                        流畅状态.SetActive(false);
                    }
                    if (null != 火爆状态)
                    {
                        火爆状态.SetActive(false);
                    }
                    if (null != 维护状态)
                    {
                        维护状态.SetActive(false);
                    }
                    if (null != 维护蒙版)
                    {
                        维护蒙版.SetActive(false);
                    }
                    if (null != 拥挤状态)
                    {
                        拥挤状态.SetActive(true);
                    }
                    break;
                case 服务器状态.流畅:
                    if (null != 拥挤状态)
                    {
                        拥挤状态.SetActive(false);
                    }
                    if (null != 火爆状态)
                    {
                        火爆状态.SetActive(false);
                    }
                    if (null != 维护状态)
                    {
                        维护状态.SetActive(false);
                    }
                    if (null != 维护蒙版)
                    {
                        维护蒙版.SetActive(false);
                    }
                    if (null != 流畅状态)
                    {
                        流畅状态.SetActive(true);
                    }
                    break;
                // Maintenance is the only state that also shows 维护蒙版; every other case hides it.
                case 服务器状态.维护:
                    if (null != 拥挤状态)
                    {
                        拥挤状态.SetActive(false);
                    }
                    if (null != 火爆状态)
                    {
                        火爆状态.SetActive(false);
                    }
                    if (null != 流畅状态)
                    {
                        流畅状态.SetActive(false);
                    }
                    if (null != 维护蒙版)
                    {
                        维护蒙版.SetActive(true);
                    }
                    if (null != 维护状态)
                    {
                        维护状态.SetActive(true);
                    }
                    break;
            }
            // Resets the label colors after each refresh.
            DeSelect();
        }

        public void Selected()
        {
            // The previous color is not saved here; DeSelect always returns to the color captured
            // in Awake.
            服务器编号.color = 选中后文字颜色;
            服务器名.color = 选中后文字颜色;
        }

        public void DeSelect()
        {
            服务器编号.color = mFontColor;
            服务器名.color = mFontColor;
        }
    }
}
