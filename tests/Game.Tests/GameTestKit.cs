extern alias server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.Logic.Models;
using Assets.Script.LuaSupport;
using Assets.Script.Network.Messages;
using Assets.Script.Text;
using UnityEngine;
using GS = server::GameServer;

namespace Game.Tests
{
    /// <summary>
    /// 测试共用：游戏逻辑收到的消息、数据表的载入、另一位玩家的裸连接
    /// </summary>
    static class GameTestKit
    {
        /// <summary>记下游戏的网络交给逻辑的每条消息</summary>
        public class Logic : ILogicModel
        {
            public readonly List<IS2C_Msg> Got = new List<IS2C_Msg>();
            public bool HandleMessage(IS2C_Msg msg) { lock (Got) Got.Add(msg); return true; }
            public void ActiveLogic() { }

            /// <summary>跑帧直到收到匹配的T，丢掉它和它之前的消息</summary>
            public T Await<T>(Func<T, bool> match = null) where T : IS2C_Msg
            {
                for (int i = 0; i < 2000; ++i)
                {
                    EngineLoop.RunFrame();
                    lock (Got)
                    {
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
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "StreamingAssets", "GameLogic"))) d = d.Parent;
            return Path.Combine(d.FullName, "StreamingAssets");
        }

        /// <summary>数据表还没载入时从StreamingAssets载入</summary>
        public static void Tables()
        {
            if (LuaDataTableProxy.Loaded) return;
            Application.streamingAssetsPath = StreamingAssets();
            LuaDataTableProxy.Begining();
            for (int i = 0; i < 100 && !LuaDataTableProxy.Loaded; i++) EngineLoop.RunFrame();
        }

        public static NetworkStream Connect(int port)
        {
            var s = new TcpClient("127.0.0.1", port).GetStream();
            s.ReadTimeout = 5000;
            return s;
        }

        public static void Send(NetworkStream s, 发送消息类型 id, Func<GS.PacketWriter, GS.PacketWriter> fields)
        {
            byte[] frame = fields(new GS.PacketWriter((int)id, false)).ToFrame();
            s.Write(frame, 0, frame.Length);
        }

        public static GS.PacketReader Ask(NetworkStream s, 发送消息类型 id, Func<GS.PacketWriter, GS.PacketWriter> fields)
        {
            Send(s, id, fields);
            return new GS.PacketReader(GS.PacketReader.ReadFrame(s), 1);
        }

        /// <summary>裸连接上读到指定消息为止</summary>
        public static GS.PacketReader Expect(NetworkStream s, 接收消息类型 id)
        {
            while (true)
            {
                var r = new GS.PacketReader(GS.PacketReader.ReadFrame(s), 1);
                if (r.MessageID == (int)id) return r;
            }
        }

        /// <summary>在登陆服务器注册账号，返回它给的凭证</summary>
        public static CharaLoginInfo Register(int loginPort, string name)
        {
            var k = Ask(Connect(loginPort), 发送消息类型.注册账号, w => w.Str(name).Str("secret1"));
            return new CharaLoginInfo { SystemKey = k.Str(), TStamp = k.Long(), UserID = k.Str(), SignKeys = k.Str() };
        }
    }
}
