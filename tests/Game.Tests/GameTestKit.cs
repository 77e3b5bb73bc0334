/*
 * Shared harness for the engine tests. It orders xUnit collections by name, records the S2C
 * messages the game's network hands to logic, loads the data tables from the checkout's
 * StreamingAssets, and frames traffic over a loopback socket. InScene loads the UI, adds a
 * disabled InSceneLogicModel and connects the game's TcpIPNetwork to a TcpListener on a port the
 * system picks. It keeps the accepted socket as the server end: Queue and Feed write S2C frames
 * into it, and Sent and SentSoFar read the game's C2S frames back. Every send waits in
 * Logic.Await, which runs engine frames until the game has handed the matching message over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Objects.Characters;
using Assets.Script.Text;
using Assets.Script.Tools;
using Assets.Script.UIHlp;
using Assets.Script.UIView;
using Assets.Script.UIView.Loader;
using Assets.Script.UIView.Popup;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// 测试集合按名字依次运行：Engine（数据表的第一次载入由LuaTests检查）在Network之前
[assembly: TestCollectionOrderer("Game.Tests.CollectionsByName", "Game.Tests")]

namespace Game.Tests
{
    /// <summary>
    /// Ordinal comparison puts "Engine" before "Network" because 'E' (0x45) sorts below 'N' (0x4E).
    /// </summary>
    public class CollectionsByName : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// 测试共用：游戏逻辑收到的消息、数据表的载入、游戏打开界面时的样子
    /// </summary>
    static class GameTestKit
    {
        /// <summary>记下游戏的网络交给逻辑的每条消息</summary>
        public class Logic : ILogicModel
        {
            /// <summary>
            /// Guarded by its own lock in both HandleMessage and Await.
            /// </summary>
            public readonly List<IS2C_Msg> Got = new List<IS2C_Msg>();
            public bool HandleMessage(IS2C_Msg msg) { lock (Got) Got.Add(msg); return true; }
            public void ActiveLogic() { }

            /// <summary>跑帧直到收到匹配的T，丢掉它和它之前的消息</summary>
            public T Await<T>(Func<T, bool> match = null) where T : IS2C_Msg
            {
                // At most 2000 frames with a 5 ms sleep after each, over ten seconds in all,
                // before the test fails.
                for (int i = 0; i < 2000; ++i)
                {
                    EngineLoop.RunFrame();
                    lock (Got)
                    {
                        // The first match wins, and RemoveRange drops it with everything before
                        // it: Got [A, B, T, C] becomes [C], so earlier messages of other kinds are
                        // lost.
                        int at = Got.FindIndex(m => m is T && (null == match || match((T)m)));
                        if (at >= 0)
                        {
                            var m = (T)Got[at];
                            Got.RemoveRange(0, at + 1);
                            return m;
                        }
                    }
                    Thread.Sleep(5);
                }
                throw new Xunit.Sdk.XunitException("没有收到 " + typeof(T).Name);
            }
        }

        /// <summary>检出里的StreamingAssets</summary>
        public static string StreamingAssets()
        {
            // Walks up from the test binaries to the first folder holding
            // StreamingAssets/GameLogic; if no ancestor has one, d becomes null and the loop
            // throws.
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "StreamingAssets", "GameLogic"))) d = d.Parent;
            return Path.Combine(d.FullName, "StreamingAssets");
        }

        /// <summary>这段运行期间控制台上的输出（引擎的[Log]、[Exception]等行）</summary>
        public static string ConsoleOutput(Action run)
        {
            var log = new StringWriter();
            var was = Console.Out;
            Console.SetOut(log);
            // The finally restores the console even if run throws; the captured text is then not
            // returned.
            try { run(); }
            finally { Console.SetOut(was); }
            return log.ToString();
        }

        /// <summary>数据表还没载入时从StreamingAssets载入</summary>
        public static void Tables()
        {
            // Returns early once loaded, so repeated calls are cheap; after 100 frames it returns
            // whether loaded or not.
            if (LuaDataTableProxy.Loaded) return;
            Application.streamingAssetsPath = StreamingAssets();
            LuaDataTableProxy.Begining();
            for (int i = 0; i < 100 && !LuaDataTableProxy.Loaded; i++) EngineLoop.RunFrame();
        }

        /// <summary>游戏在这个连接上发出的下一条C2S：它的ID，再读它的字段</summary>
        public static Stream Sent(Socket server, out int id)
        {
            var b = new byte[4];
            server.ReceiveTimeout = 2000;
            // TCP may return fewer bytes than asked, so each read loops until the 4-byte length is
            // complete; with nothing arriving for 2000 ms, Receive throws.
            for (int got = 0; got < 4; ) got += server.Receive(b, got, 4 - got, SocketFlags.None);
            // The length is read in the host byte order, as BitConverter gives it, and covers the
            // message ID and the fields that follow.
            b = new byte[BitConverter.ToInt32(b, 0)];
            for (int got = 0; got < b.Length; ) got += server.Receive(b, got, b.Length - got, SocketFlags.None);
            var s = new MemoryStream(b);
            s.Read(out id);
            return s;
        }

        /// <summary>
        /// 游戏打开界面时的样子：启动时的预制件、在场景逻辑下的界面根（收游戏服务器的消息），游戏的网络连在测试的监听上
        /// </summary>
        public class InScene : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port; the real one is read from LocalEndpoint
            /// when connecting.
            /// </summary>
            readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
            readonly Logic mSeen = new Logic();
            readonly Socket mServer;
            public readonly InSceneLogicModel Model;
            static TcpIPNetwork Net { get { return AutoSingleT<TcpIPNetwork>.Inst; } }

            public InScene()
            {
                Application.streamingAssetsPath = StreamingAssets();
                StreamAssetHelper.WWWAssetPath = Application.streamingAssetsPath + "/";
                Program.Indexes();
                Clear();
                Tables();
                UIResourceManager.LoadAtlasPacket();
                UIResourceManager.LoadUIPacket();
                // Up to 400 frames until both the tables and the UI packet report loaded.
                for (int i = 0; i < 400 && !(LuaDataTableProxy.Loaded && SingletonMBT<UIResourceManager>.Inst.UIPacketLoaded); i++) EngineLoop.RunFrame();
                LogicModelBase<LogicModel>.ApplicationFocusFirst = false;
                Model = new GameObject("InSceneLogicModel").AddComponent<InSceneLogicModel>();
                Model.enabled = false;      // 它要载入的地图不在这些界面里：逻辑和玩家如地图载入之后
                Model.Loading = false;
                // 100 is the scene that LuaTests finds under the name 长安城.
                LocalPlayer.Inst.InSceneID = 100;
                LocalPlayer.Inst.EnterScene();
                // Reading Inst creates the packet queue singleton before the connection opens.
                _ = TcpIPPacketQueue.Inst;
                Net.RegisterRecvDelegate(mSeen);
                mListener.Start();
                Xunit.Assert.True(Net.ConnectGameServer("127.0.0.1", ((IPEndPoint)mListener.LocalEndpoint).Port));
                // Blocks until the game's connect arrives; the accepted socket is the server side
                // for the whole test.
                mServer = mListener.AcceptSocket();
            }

            /// <summary>
            /// Detaches and closes the game's side before closing the server socket and listener,
            /// then closes dialogs, returns the player to login and clears the scene objects.
            /// </summary>
            public void Dispose()
            {
                Net.UnRegisterRecvDelegate(mSeen);
                Net.Close();
                mServer.Close();
                mListener.Stop();
                PopupDialogView.CloseDialogs();
                LocalPlayer.Inst.BackToLogin();
                Clear();
            }

            public static void Clear()
            {
                // Find returns one object at a time, so each name is looked up again until none is
                // left.
                foreach (var g in new[] { "LoginLogicModel", "InSceneLogicModel", "NGUI2DRootPanel", "UIResourceManager" })
                    for (var o = GameObject.Find(g); o != null; o = GameObject.Find(g)) UnityEngine.Object.DestroyImmediate(o);
                // Destroying one root can take other views from this array with it; those then
                // compare equal to null and are skipped.
                foreach (var v in UnityEngine.Object.FindObjectsOfType<UIBaseView>()) if (null != v) UnityEngine.Object.DestroyImmediate(v.transform.root.gameObject);
                EngineLoop.RunFrame();
            }

            public static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.RunFrame(); }

            /// <summary>场景里的玩家和地图的相机，如地图载入之后；返回相机</summary>
            public static GameObject Player()
            {
                var camera = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("PrefabObject/Map2DMainCamera"));
                var models = Assets.Script.Loader.ModelResourceManager.FindManager();     // 登录时读数据那样读的模型
                if (!models.CharaModelLoadOvered)
                {
                    models.Read(new MemoryStream(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Model.list"))));
                    Assets.Script.Loader.ModelResourceManager.OnLoadCharaModel();
                }
                Xunit.Assert.True(LocalPlayer.Inst.BuildController());
                // The caller owns the camera and must destroy it.
                return camera;
            }

            /// <summary>一帧S2C（长度、不压缩、消息ID、字段），跑帧直到逻辑处理了它</summary>
            public void Feed(接收消息类型 id, Action<Stream> fields)
            {
                Queue(id, fields);
                // After the message reaches logic, five rounds of UpdateImpl and a frame give the
                // scene logic time to act on it.
                for (int i = 0; i < 5; i++) { Model.UpdateImpl(); EngineLoop.RunFrame(); }
            }

            /// <summary>一帧S2C，跑帧直到网络把它交给了场景逻辑（逻辑下一次UpdateImpl才处理，同一帧的几条一起）</summary>
            public void Queue(接收消息类型 id, Action<Stream> fields)
            {
                var body = new MemoryStream();
                // The frame is a length placeholder, a 0 byte for no compression and the ID,
                // followed by the fields.
                body.Write(0); body.Write((byte)0); body.Write((int)id);
                fields(body);
                body.Position = 0;
                // Overwrites the placeholder with the size after it, e.g. an ID and one int field
                // give 4+1+4+4 = 13 bytes and a length of 9.
                body.Write((int)body.Length - 4);
                mServer.Send(body.ToArray());
                // Also drops any earlier messages still held in mSeen.
                mSeen.Await<IS2C_Msg>(m => m.MessageID == (int)id);
            }

            /// <summary>游戏发出的下一条C2S：它的ID，再读它的字段</summary>
            public Stream Sent(out int id) { return GameTestKit.Sent(mServer, out id); }

            /// <summary>游戏发出的下一条那种C2S的字段（之前发的别的不看）</summary>
            public Stream Sent(int want)
            {
                // Messages with other IDs are read and discarded; if the wanted one never comes,
                // the receive timeout ends the loop with an exception.
                for (int id; ; ) { var s = Sent(out id); if (id == want) return s; }
            }

            /// <summary>游戏到此为止发出的每条C2S：ID和它的字段</summary>
            public List<KeyValuePair<int, Stream>> SentSoFar()
            {
                var got = new List<KeyValuePair<int, Stream>>();
                // A short pause lets the game's last sends arrive; only frames with at least their
                // 4-byte length buffered are read, and a body still on its way blocks up to the
                // 2000 ms timeout.
                Thread.Sleep(20);
                for (int id; mServer.Available >= 4; ) { var s = Sent(out id); got.Add(new KeyValuePair<int, Stream>(id, s)); }
                return got;
            }
        }
    }
}
