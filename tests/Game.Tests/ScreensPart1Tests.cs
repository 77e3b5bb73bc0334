using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.Logic.Models;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Login;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using Assets.Script.UIView.Item;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Main;
using Assets.Script.LuaSupport;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensPart1Tests : IDisposable
    {
        static TcpListener sListener;
        Socket mServer;
        static TcpIPNetwork Net { get { return AutoSingleT<TcpIPNetwork>.Inst; } }

        // the shipped StreamingAssets and the script index, as the start sets them
        public ScreensPart1Tests()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "StreamingAssets", "UIScriptIndex.idx"))) d = d.Parent;
            Application.streamingAssetsPath = Path.Combine(d.FullName, "StreamingAssets");
            StreamAssetHelper.WWWAssetPath = Application.streamingAssetsPath + "/";
            var scripts = typeof(LoginLogicModel).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            var index = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "UIScriptIndex.idx")).Select(l => l.Split(' ')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            EngineLoop.PrefabScript = n => index.TryGetValue(n, out var s) && scripts.TryGetValue(s, out var t) ? t : null;
            Clear();
            if (null == sListener) { sListener = new TcpListener(IPAddress.Loopback, 0); sListener.Start(); }
        }

        public void Dispose()
        {
            Net.Close();
            if (null != mServer) mServer.Close();
            PopupDialogView.CloseDialogs();
            Clear();
        }

        static void Clear()
        {
            foreach (var g in new[] { "LoginLogicModel", "InSceneLogicModel", "NGUI2DRootPanel", "SceneLoader" })
                for (var o = GameObject.Find(g); o != null; o = GameObject.Find(g)) UnityEngine.Object.DestroyImmediate(o);
            foreach (var v in UnityEngine.Object.FindObjectsOfType<UIBaseView>()) if (null != v) UnityEngine.Object.DestroyImmediate(v.transform.root.gameObject);
            EngineLoop.RunFrame();
        }

        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

        // the login scene as the start builds it: its logic loads the start's data and opens the login screen
        static LoginUIView LoginScene()
        {
            LogicModelBase<LogicModel>.ApplicationFocusFirst = true;
            EngineLoop.FillEditorFields(new GameObject("LoginLogicModel").AddComponent<LoginLogicModel>());
            for (int i = 0; i < 300 && !(LuaDataTableProxy.Loaded && null != UISingleViewFadePanel<LoginUIView>.Inst); i++) EngineLoop.RunFrame();
            return UISingleViewFadePanel<LoginUIView>.Inst;
        }

        // the game server's connection to the test listener
        void Connect(bool gameServer)
        {
            int port = ((IPEndPoint)sListener.LocalEndpoint).Port;
            Assert.True(gameServer ? Net.ConnectGameServer("127.0.0.1", port) : Net.ConnectLoginServer("127.0.0.1", port));
            mServer = sListener.AcceptSocket();
        }

        // the in-scene logic (as the login logic makes it on entering a scene) under which the screens open, connected to the game server
        NGUI2DRootPanel InScene()
        {
            if (!LuaDataTableProxy.Loaded) LoginScene();
            LogicModelBase<LogicModel>.ApplicationFocusFirst = false;
            UIResourceManager.LoadAtlasPacket();
            UIResourceManager.LoadUIPacket();
            var logic = new GameObject("InSceneLogicModel").AddComponent<InSceneLogicModel>();
            for (int i = 0; i < 300 && null == GameObject.Find("SceneLoader"); i++) EngineLoop.RunFrame();
            // the map's own data is not here (its loader stops): the logic takes its messages as once the map has loaded
            logic.Loading = false;
            Connect(true);
            return SingletonMBT<NGUI2DRootPanel>.Inst;
        }

        // an S2C frame: length, not packed, message ID and fields; then frames until the game has taken it
        void Feed(接收消息类型 id, Action<Stream> fields)
        {
            var body = new MemoryStream();
            body.Write(0); body.Write((byte)0); body.Write((int)id);
            fields(body);
            body.Position = 0;
            body.Write((int)body.Length - 4);
            mServer.Send(body.ToArray());
            for (int i = 0; i < 20; i++) { Thread.Sleep(5); EngineLoop.RunFrame(); }
        }

        // the next C2S message that the game sent: its ID, then its fields to read
        Stream Sent(out int id)
        {
            var b = new byte[4];
            mServer.ReceiveTimeout = 2000;
            for (int got = 0; got < 4; ) got += mServer.Receive(b, got, 4 - got, SocketFlags.None);
            int len = BitConverter.ToInt32(b, 0);
            b = new byte[len];
            for (int got = 0; got < len; ) got += mServer.Receive(b, got, len - got, SocketFlags.None);
            var s = new MemoryStream(b);
            s.Read(out id);
            return s;
        }

        bool NothingSent() { return 0 == mServer.Available; }

        [Fact]
        public void BagShowsTheItemsOfABagUpdate()
        {
            InScene();
            var bag = SharedUIViewData.LoadUIViewRes<CharacterBagView>(界面类型.人物背包界面);
            Frames(10);
            Feed(接收消息类型.刷新背包, s =>
            {
                s.Write((byte)BagType.bag); s.Write((short)30); s.Write((short)1);
                s.Write((short)3); s.Write(4001); s.Write((short)5); s.Write((byte)0); s.Write((byte)0);
            });
            Assert.Equal("1/30", bag.数量.text);
        }

        PopupDialogView LastPopup() { return SingletonMBT<NGUI2DRootPanel>.Inst.GetComponentsInChildren<PopupDialogView>().LastOrDefault(); }

        [Fact]
        public void RegisteringWithUnlikePasswordsShowsTheErrorAndSendsNothingElseSendsTheAccount()
        {
            LoginScene();
            SharedGlobalParams.LoginHost = "127.0.0.1";
            SharedGlobalParams.LoginPort = ((IPEndPoint)sListener.LocalEndpoint).Port;
            PopupDialogView.CloseDialogs();
            var dialog = (RegisterPopupDialog)PopupDialogView.Popup(弹框类型.注册账号);
            Frames(10);
            UICamera.Type(dialog.账号输入框.gameObject, "悟空", false);
            UICamera.Type(dialog.密码输入框.gameObject, "123456", false);
            UICamera.Type(dialog.重复密码输入框.gameObject, "654321", false);
            UICamera.Tap(dialog.确认按钮.gameObject);
            Assert.Equal(SharedShowStrings.两次输入的密码不同.ToString(), LastPopup().内容.内容);
            Assert.False(sListener.Pending());

            dialog.重复密码输入框.value = "";
            UICamera.Type(dialog.重复密码输入框.gameObject, "123456", false);
            UICamera.Tap(dialog.确认按钮.gameObject);
            for (int i = 0; i < 100 && !sListener.Pending(); i++) Thread.Sleep(10);
            Assert.True(sListener.Pending());
            mServer = sListener.AcceptSocket();
            var sent = Sent(out int id);
            Assert.Equal(100, id);
            Assert.Equal("悟空", sent.Read(out string account));
            Assert.Equal("123456", sent.Read(out string password));
        }
    }
}
