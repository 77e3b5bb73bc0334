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
using Assets.Script.UIView.Item;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Objects.Characters;
using Assets.Script.UIView.Main;
using Assets.Script.LuaSupport;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class ScreensPart1Tests
    {
        static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

        // the login scene as the start builds it, with the game's StreamingAssets and script index
        static LoginLogicModel LoginScene()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(d.FullName, "StreamingAssets", "UIScriptIndex.idx"))) d = d.Parent;
            Application.streamingAssetsPath = Path.Combine(d.FullName, "StreamingAssets");
            var scripts = typeof(LoginLogicModel).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t)).GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            var index = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "UIScriptIndex.idx")).Select(l => l.Split(' ')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            EngineLoop.PrefabScript = n => index.TryGetValue(n, out var s) && scripts.TryGetValue(s, out var t) ? t : null;
            var go = new GameObject("LoginLogicModel");
            var logic = go.AddComponent<LoginLogicModel>();
            EngineLoop.FillEditorFields(logic);
            for (int i = 0; i < 200 && null == UISingleViewFadePanel<LoginUIView>.Inst; i++) EngineLoop.RunFrame();
            return logic;
        }

        static TcpListener sListener;
        Socket mServer;

        // the in-scene logic as the login logic hands over to it, its network connected to a test listener standing for the game server
        NGUI2DRootPanel InScene()
        {
            var login = LoginScene();
            for (int i = 0; i < 200 && !LuaDataTableProxy.Loaded; i++) EngineLoop.RunFrame();
            // as the login logic takes the server's 切换场景 to the town
            LocalPlayer.Inst.InSceneID = 100;
            login.ChangeState(LoginLogicModel.状态类型.场景);
            for (int i = 0; i < 300 && null == GameObject.Find("SceneLoader"); i++) EngineLoop.RunFrame();
            // the map's own data is not here (its loader stops): the logic takes its messages as once the map has loaded
            InSceneLogicModel.Inst.Loading = false;
            if (null == sListener) { sListener = new TcpListener(IPAddress.Loopback, 0); sListener.Start(); }
            var net = AutoSingleT<TcpIPNetwork>.Inst;
            net.Close();
            Assert.True(net.ConnectGameServer("127.0.0.1", ((IPEndPoint)sListener.LocalEndpoint).Port));
            mServer = sListener.AcceptSocket();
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
    }
}
