/*
 * Drives the login screen. On start it resets the local player, clears the shared server list and
 * login keys, and refills both inputs from the saved user config. Logging in connects to the login
 * server and sends the two input values. A login reply saves those values and marks that the
 * server is expected to drop the connection. Once both waiting flags are set and the socket is
 * closed, the update loop switches to the character list scene, while a server prompt cancels the
 * wait.
 */
using System;
using UnityEngine;
using Assets.Script.Objects.Characters;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Shared;
using Assets.Script.Tools;
using Assets.Script.Text;
using Assets.Script.LuaSupport.LuaDataTable;

namespace Assets.Script.Logic.Models
{
	public class 场景01_模块_登陆游戏 : LogicModelBase<场景01_模块_登陆游戏>
	{
        public UIInput 账号输入框;
        public UIInput 密码输入框;
        public UIButton 立即进入按钮;
        public UIButton 登陆游戏按钮;
        public UIButton 注册账号按钮;
        /// <summary>
        /// Set when a login attempt starts; cleared by a server prompt or after the scene switch.
        /// </summary>
        bool mWaitLoginMsg;
        /// <summary>
        /// Set only after a login reply; together with the closed connection it triggers the move
        /// to the character list.
        /// </summary>
        bool mWaitServerDeConnect;

        public string 服务器地址="192.168.1.108";
        public int 服务器端口号=7000;

        protected override bool InitImpl()
        {
            CanRecvMessageList=new 接收消息类型[] {
                接收消息类型.注册登录,接收消息类型.提示信息
            };

            LocalPlayer.Inst.BackToLogin();
            if (SingletonT<SharedServerList>.Inst != null)
                SingletonT<SharedServerList>.Inst.DestoryT();
            if (SingletonT<SharedLoginGameKeys>.Inst != null)
                SingletonT<SharedLoginGameKeys>.Inst.DestoryT();

            // `as String` yields null for a missing or non-string entry, and the next lines turn
            // that into an empty input.
            string lastAccount=AutoSingleT<SharedUserConfig>.Inst["account"] as String;
            string lastPassword=AutoSingleT<SharedUserConfig>.Inst["password"] as String;
            账号输入框.value=lastAccount!=null ? lastAccount : String.Empty;
            密码输入框.value=lastPassword!=null ? lastPassword : String.Empty;

            return true;
        }

        void WaitLoginMsg()
        {
            mWaitLoginMsg=true;
        }

        void OnFastLogin()
        {
            if (!立即进入按钮.enabled)
                return;
            WaitLoginMsg();
        }

        void OnLogin()
        {
            if (!登陆游戏按钮.enabled)
                return;

            WaitLoginMsg();
            AutoSingleT<TcpIPNetwork>.Inst.ConnectLoginServer(服务器地址,服务器端口号);
            AutoSingleT<TcpIPNetwork>.Inst.SendMessage(C2S_Msg_LockScreen<C2S_Login>.Create(账号输入框.value, 密码输入框.value));
        }

        void OnRegister()
        {
            ChangeScene(SceneLuaTable.Inst[0].Name,false);
        }

        public override void UpdateImpl()
        {
            // All three conditions must hold. A prompt clears mWaitLoginMsg, so an error reply
            // stops the switch even if the socket closes later.
            if (mWaitLoginMsg && !AutoSingleT<TcpIPNetwork>.Inst.Connected && mWaitServerDeConnect)
            {
                ChangeScene(SceneLuaTable.Inst[(int)场景枚举.角色列表].Name, false);
                mWaitLoginMsg = false;
                mWaitServerDeConnect = false;
            }
        }

        protected override bool HandlePromptError(S2CPromptMode mode, string hints)
        {
            mWaitLoginMsg = false;
            return true;
        }

        protected override bool HandleLoginedImpl(S2C_LoginOrRegister msg)
        {
            bool ret = base.HandleLoginedImpl(msg);
            mWaitServerDeConnect = true;
            AutoSingleT<SharedUserConfig>.Inst["account"] = 账号输入框.value;
            AutoSingleT<SharedUserConfig>.Inst["password"] = 密码输入框.value;
            return ret;
        }
    }
}
