/*
 * Runs account registration on its own scene. InitImpl accepts only register/login and prompt
 * messages and clears the local player, server list and login keys. OnRegister sets a wait flag,
 * connects and sends the register request. A successful reply sets a second flag and saves the
 * entered credentials, and UpdateImpl polls until both flags are set and the connection has
 * dropped, then moves to the scene at SceneLuaTable entry 2. A prompt error clears the wait flag,
 * so that move does not happen.
 */
using System.Xml.Serialization;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.Network.Messages;
using UnityEngine;
using Assets.Script.UIHlp;
using Assets.Script.Text;
using Assets.Script.Shared;
using Assets.Script.Logic.Models;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Login;
using Assets.Script.Objects.Characters;

namespace Assets.Script.Logic.Models
{
    /// <summary>
    /// 场景中负责注册账号的模块
    /// </summary>
    public class 场景00_模块_注册账号 : LogicModelBase<场景00_模块_注册账号>
    {
        public UIInput 账号输入框 = null;
        public UIInput 密码输入框 = null;
        public UIInput 确认密码框 = null;

        // 登陆服务器的 ip 
        public string 服务器地址 = "192.168.1.108";
        public int 服务器端口号 = 7000;
        

        /// <summary>
        /// Set by OnRegister and cleared either by a prompt error or by the scene change in
        /// UpdateImpl.
        /// </summary>
        bool mWaitRegisterMsg = false;
        bool mWaitServerDeConnect = false; // 等待 服务器端断开链接

        protected override bool InitImpl()
        {
            CanRecvMessageList = new 接收消息类型[]{
                接收消息类型.注册登录,
                接收消息类型.提示信息,
            };

            LocalPlayer.Inst.BackToLogin();
            if (null != SingletonT<SharedServerList>.Inst)
                SingletonT<SharedServerList>.Inst.DestoryT();
            if (null != SingletonT<SharedLoginGameKeys>.Inst)
                SingletonT<SharedLoginGameKeys>.Inst.DestoryT();

            return true;
        }

        void WaitRegisterMsg()
        {
            mWaitRegisterMsg = true;
        }

        void OnBackToLogin()
        {
            ChangeScene(SceneLuaTable.Inst[1].Name);      // 场景ID类型		注册账户场景
        }

        void OnRegister()
        {
            WaitRegisterMsg();
            // Connects using this component's own address and port fields, not SharedGlobalParams.
            AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(服务器地址, 服务器端口号);
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(
                                        C2S_Msg_LockScreen<C2S_Register>.Create(账号输入框.value, 密码输入框.value)
                                            );
        }

        public override void UpdateImpl()
        {
            
            // All three conditions must hold, so a reply that arrives while still connected is
            // rechecked every frame until the server closes the link.
            if (mWaitRegisterMsg && !AutoSingleT<TcpIPNetwork>.Inst.Connected && mWaitServerDeConnect)
            {
                ChangeScene(SceneLuaTable.Inst[2].Name);	// 场景ID类型		选服场景
                mWaitRegisterMsg = false;
                mWaitServerDeConnect = false;
            }
        }

        /// <summary>
        /// Returns true whatever the mode or hints are.
        /// </summary>
        protected override bool HandlePromptError(S2CPromptMode mode, string hints)
        {
            mWaitRegisterMsg = false;
            return true;
        }

        /// <summary>
        /// Runs the base handler first and returns its result; the saved credentials come from this
        /// scene's own input fields.
        /// </summary>
        protected override bool HandleLoginedImpl(S2C_LoginOrRegister msg)
        {
            bool flag = base.HandleLoginedImpl(msg);
            
            mWaitServerDeConnect = true;
            AutoSingleT<SharedUserConfig>.Inst["account"] = 账号输入框.value;
            AutoSingleT<SharedUserConfig>.Inst["password"] = 密码输入框.value;
            
            SingletonT<SharedLoginGameKeys>.Inst.Account = 账号输入框.value;
            SingletonT<SharedLoginGameKeys>.Inst.Password = 密码输入框.value;
            return flag;
        }
    }
}
