extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Assets.Script.Logic.Models;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Main;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start's own path: its setup and its command loop fed the README's commands, against the stand-in server.</summary>
    [Collection("Engine")]
    public class StartFlowTests : IDisposable
    {
        // the README's example: register, choose the server, create a character, enter the map
        internal const string Enter = @"frames 150
tap 公告/确认按钮
frames 30
popup 注册账号
frames 30
type 注册账号/账号输入框 tester
type 注册账号/密码输入框 secret
type 注册账号/重复密码输入框 secret
tap 注册账号/确认按钮
frames 60
tap 服务器选择界面/列表/表格/0
frames 10
tap 服务器选择界面/进入按钮
frames 90
tap 创建角色界面/角色1
tap 创建角色界面/创建按钮
frames 150
tap 欢迎/确认按钮
frames 30";

        internal const string Back = @"tap 非战斗主界面/系统按钮
frames 30
tap 系统界面/重新登陆按钮
frames 30
tap 确认提示/确认按钮
frames 150";

        internal readonly server::GameServer.Server mServer = new server::GameServer.Server();

        public StartFlowTests()
        {
            // the login port, the game port after it and the update server's after that, as the start expects them
            int port = new System.Random().Next(20000, 40000);
            while (!new[] { 0, 1, 2 }.All(i => Free(port + i))) port += 3;
            mServer.Start(port, port + 1);
            // the data is read once a process, as the game does; a login scene of another test may have read it
            LogicModel.mResourceScriptIndexBundle.Clear();
            LogicModelBase<LogicModel>.ApplicationFocusFirst = true;
            Program.Setup(new[] { "127.0.0.1:" + port });
        }

        public void Dispose()
        {
            AutoSingleT<TcpIPNetwork>.Inst.Close(false);
            mServer.Stop();
            PopupDialogView.CloseDialogs();
            foreach (var g in new[] { "NGUI2DRootPanel", "UIResourceManager" })
                for (var o = GameObject.Find(g); o != null; o = null) UnityEngine.Object.DestroyImmediate(o);
            EngineLoop.SceneBuilder = null;
            Application.LoadLevel("");     // clears the scene's objects
            EngineLoop.RunFrame();
            LocalPlayer.Inst.DoDestroy();
        }

        static bool Free(int port)
        {
            try { var l = new TcpListener(IPAddress.Loopback, port); l.Start(); l.Stop(); return true; }
            catch (SocketException) { return false; }
        }

        internal static void Run(string commands) { Program.Commands(new StringReader(commands)); }

        // the update server answers on a thread of its own, later the busier the machine (the process's first web request is slow): frames until the check is over, within a generous bound
        internal static void UntilUpdated() { for (int i = 0; i < 100 && !(UISingleViewFadePanel<LoginUIView>.Inst != null && UISingleViewFadePanel<LoginUIView>.Inst.Updated); i++) Run("frames 30"); }

        [Fact]
        public void TheScriptedStartReachesTheMapWithTheCreatedCharacterOnTheMainScreen()
        {
            UntilUpdated();
            Run(Enter);

            var chara = mServer.Characters.Values.Single();
            var player = LocalPlayer.Inst;
            Assert.Equal((int)Assets.Script.LuaSupport.LuaDataTable.职业类型.猪八戒, chara.Job);
            Assert.Equal(100, player.InSceneID);
            Assert.Equal(chara.Name, player.ActorName);
            Assert.Equal(chara.MaxHP, player.BaseInfo.HP);
            Assert.True(UISingleViewFadePanel<NoFightMainView>.Inst.gameObject.activeInHierarchy);
            Assert.True(UISingleViewFadePanel<LoadingSceneUIView>.Inst == null);   // the loading screen is gone
            // the name and level over the player, as the town shows them
            var head = GameObject.Find("CharaRootNode").transform.Find(chara.Name);
            Assert.Equal(new[] { chara.Name, "1" }, head.GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray());

            // the main screen's character button: the character screen with the name, level and HP
            Run("tap 非战斗主界面/角色按钮\nframes 60");
            Func<string, string> label = path => GameObject.Find("人物属性界面/" + path).GetComponent<UILabel>().text;
            Assert.Equal(new[] { chara.Name, "1", chara.MaxHP.ToString() }, new[] { label("属性面板/名字"), label("等级"), label("属性面板/生命") });
        }

        [Fact]
        public void LeavingTheMapForTheLoginClearsTheSharedData()
        {
            UntilUpdated();
            Run(Enter);
            var inScene = LocalPlayer.Inst;
            AutoSingleT<SharedMessageBtns>.Inst.AddWithName(消息栈类型.挑战, "1", "对手", 10);
            Assert.Equal(100, inScene.InSceneID);

            Run(Back);

            Assert.True(InSceneLogicModel.Inst == null);
            Assert.NotNull(UISingleViewFadePanel<LoginUIView>.Inst);
            Assert.NotSame(inScene, LocalPlayer.Inst);
            Assert.True(LocalPlayer.Inst.InLoginState);
            Assert.Equal(-1, LocalPlayer.Inst.InSceneID);
            Assert.Empty(AutoSingleT<SharedMessageBtns>.Inst[消息栈类型.挑战]);
            Assert.Empty(AutoSingleT<SharedGuideList>.Inst.GuideList);
        }

        [Fact]
        public void TheUpdateCheckWithNoUpdateGoesOnToTheLogin()
        {
            UntilUpdated();

            var login = UISingleViewFadePanel<LoginUIView>.Inst;
            Assert.True(login.Updated);                       // the update panel is done and hidden
            Assert.True(login.登陆面板.gameObject.activeSelf);  // the login panel, with the notice over it first
            Assert.NotNull(GameObject.Find("公告"));
            Assert.Equal(mServer.LoginPort, SharedGlobalParams.LoginPort);
        }

        [Fact]
        public void WithTheUpdateServerDownTheLoginStaysOnTheUpdatePanel()
        {
            int closed = 41000;
            while (!Free(closed)) closed++;
            LoginUIView.更新服地址 = "http://127.0.0.1:" + closed + "/";

            Run("frames 150");

            var login = UISingleViewFadePanel<LoginUIView>.Inst;
            Assert.False(login.Updated);
            Assert.False(login.登陆面板.gameObject.activeSelf);
        }
    }
}
