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

        // signed in through the platform as a user: the notice to the server list, then a new character or, after the login, the same one
        internal const string SignIn = "frames 150\ntap 公告/确认按钮\nframes 90\n";
        internal static readonly string Created = Enter.Substring(Enter.IndexOf("tap 服务器选择界面"));
        internal static readonly string SecondCreated = Created.Replace("tap 创建角色界面/创建按钮", "type 创建角色界面/名字输入框 2\ntap 创建角色界面/创建按钮");   // its proposed name may be taken
        internal const string EnterAgain = "tap 服务器选择界面/列表/表格/0\nframes 10\ntap 服务器选择界面/进入按钮\nframes 150";

        internal readonly server::GameServer.Server mServer = new server::GameServer.Server();
        internal readonly string Setting;

        public StartFlowTests()
        {
            // the login port, the game port after it and the update server's after that, as the start expects them
            int port = new System.Random().Next(20000, 40000);
            while (!new[] { 0, 1, 2 }.All(i => Free(port + i))) port += 3;
            mServer.Start(port, port + 1);
            // the data is read once a process, as the game does; a login scene of another test may have read it
            LogicModel.mResourceScriptIndexBundle.Clear();
            LogicModelBase<LogicModel>.ApplicationFocusFirst = true;
            Program.Setup(new[] { Setting = "127.0.0.1:" + port });
        }

        /// <summary>A second start on the same setting as a second player (README), the platform's user signed in: in an application domain of its own, with its own engine and game</summary>
        internal Second StartSecond(string user)
        {
            mSecond = AppDomain.CreateDomain(user, null, AppDomain.CurrentDomain.SetupInformation);
            var second = (Second)mSecond.CreateInstanceAndUnwrap(typeof(Second).Assembly.FullName, typeof(Second).FullName);
            second.Setup(Setting, user);
            return second;
        }

        AppDomain mSecond;

        internal class Second : MarshalByRefObject
        {
            public void Setup(string setting, string user) { Program.Setup(new[] { setting, user }); UntilUpdated(); }

            public void Run(string commands) { StartFlowTests.Run(commands); }
        }

        public void Dispose()
        {
            AndroidJavaObject.PlatformUser = null;
            AutoSingleT<TcpIPNetwork>.Inst.Close(false);
            mServer.Stop();
            if (null != mSecond) AppDomain.Unload(mSecond);
            PopupDialogView.CloseDialogs();
            foreach (var g in new[] { "NGUI2DRootPanel", "UIResourceManager" })
                for (var o = GameObject.Find(g); o != null; o = null) UnityEngine.Object.DestroyImmediate(o);
            EngineLoop.SceneBuilder = null;
            Application.LoadLevel("");     // clears the scene's objects
            Assets.Script.Controllers.H2DColliderController.StaticSegments = null;     // and its map's ground, as leaving a scene does
            EngineLoop.RunFrame();
            LocalPlayer.Inst.DoDestroy();
            Assets.Script.Controllers.H2DColliderController.StaticSegments = null;     // the map's ground, which the game clears with the scene
            SharedTaskInfo.SelectTaskID = 0;     // the task chosen in the task screen, which the game keeps for the process
            SharedTaskInfo.UnfoldedTaskTypes.Clear();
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
        public void APlatformUserSignsInAndAfterARelogInEntersWithTheSameCharacter()
        {
            AndroidJavaObject.PlatformUser = "alice";      // as the start's second argument or START_USER sets it
            UntilUpdated();
            Run(SignIn);
            var account = mServer.PlatformAccounts.Values.Single();     // the platform's sign-in reached the server (102)
            Assert.Equal("alice", account.Name);
            Assert.True(UISingleViewFadePanel<ServerListUIView>.Inst.gameObject.activeInHierarchy);
            Run(Created);
            var chara = account.Characters.Single();
            Assert.Equal(chara.Name, LocalPlayer.Inst.ActorName);

            Run(Back);
            UntilUpdated();
            Run(SignIn + EnterAgain);

            Assert.Same(account, mServer.PlatformAccounts.Values.Single());
            Assert.Same(chara, account.Characters.Single());
            Assert.Equal(chara.Name, LocalPlayer.Inst.ActorName);
            Assert.Equal(100, LocalPlayer.Inst.InSceneID);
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
