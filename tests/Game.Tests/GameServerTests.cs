extern alias server;
using System;
using System.Net.Sockets;
using Assets.Script.Network.Messages;
using server::GameServer;
using Xunit;

namespace Game.Tests
{
    public class GameServerTests : IDisposable
    {
        readonly Server mServer = new Server();

        public GameServerTests()
        {
            mServer.Start(0, 0);
        }

        public void Dispose()
        {
            mServer.Stop();
        }

        static NetworkStream Connect(int port)
        {
            return new TcpClient("127.0.0.1", port).GetStream();
        }

        static PacketReader Ask(NetworkStream s, 发送消息类型 id, Func<PacketWriter, PacketWriter> fields)
        {
            byte[] frame = fields(new PacketWriter((int)id, false)).ToFrame();
            s.Write(frame, 0, frame.Length);
            return new PacketReader(PacketReader.ReadFrame(s), 1);
        }

        /// <summary>
        /// 每次新连登陆服务器：成功应答后登陆服务器断开
        /// </summary>
        PacketReader Account(发送消息类型 id, string name, string password)
        {
            return Ask(Connect(mServer.LoginPort), id, w => w.Str(name).Str(password));
        }

        static void AssertPrompt(PacketReader r, string hints)
        {
            Assert.Equal((int)接收消息类型.提示信息, r.MessageID);
            Assert.Equal((int)S2CPromptMode.错误信息, r.Int());
            Assert.Equal(hints, r.Str());
        }

        [Fact]
        public void RegisterGivesKeysAndRefusesTakenNameAndShortPassword()
        {
            Assert.Equal((int)接收消息类型.注册登录, Account(发送消息类型.注册账号, "ann", "secret1").MessageID);
            AssertPrompt(Account(发送消息类型.注册账号, "ann", "secret2"), "账号已存在");
            AssertPrompt(Account(发送消息类型.注册账号, "bob", "12345"), "账号不能为空，密码不能少于6位");
        }

        [Fact]
        public void LoginChecksPasswordAndListsServersOnLoopback()
        {
            Account(发送消息类型.注册账号, "ann", "secret1");
            AssertPrompt(Account(发送消息类型.登陆游戏, "ann", "wrong12"), "账号或密码错误");

            PacketReader r = Account(发送消息类型.登陆游戏, "ann", "secret1");
            Assert.Equal((int)接收消息类型.注册登录, r.MessageID);
            r.Str(); r.Long(); r.Str(); r.Str();        // sysId, time, userID, sign
            Assert.Equal(1, r.Int());
            r.Int();
            Assert.Equal("127.0.0.1", r.Str());
            Assert.Equal(mServer.GamePort, r.Int());
        }

        [Fact]
        public void GameServerAnswersHeartbeatAndRefusesKeysItDidNotIssue()
        {
            NetworkStream g = Connect(mServer.GamePort);
            Assert.Equal((int)接收消息类型.心跳包, Ask(g, 发送消息类型.心跳包, w => w).MessageID);
            AssertPrompt(Ask(g, 发送消息类型.角色列表, w => w.Int(1).Str("").Str("1").Long(0).Str("forged").Int(1).Int(0)), "登陆验证失败，请重新登陆");
        }

        /// <summary>
        /// 登陆后在游戏服务器上建角（重名被拒），进入游戏得到切换场景
        /// </summary>
        [Fact]
        public void CreatedCharacterEntersItsScene()
        {
            Func<string, Func<PacketWriter, PacketWriter>> keysOf = name =>
            {
                PacketReader k = Account(发送消息类型.注册账号, name, "secret1");
                string sys = k.Str();
                long time = k.Long();
                string user = k.Str(), sign = k.Str();
                return w => w.Str(user).Str(sys).Long(time).Str(sign);
            };
            var ann = keysOf("ann");
            var bob = keysOf("bob");
            NetworkStream g = Connect(mServer.GamePort);
            Assert.Equal(0, Ask(g, 发送消息类型.角色列表, w => ann(w.Int(1)).Int(1).Int(0)).Int());

            PacketReader list = Ask(g, 发送消息类型.创建角色, w => ann(w).Str("hero").Int(1).Int(1).Int(0));
            Assert.Equal(1, list.Int());
            string actor = list.Str();
            AssertPrompt(Ask(g, 发送消息类型.创建角色, w => bob(w).Str("hero").Int(0).Int(1).Int(0)), "角色名已存在");

            PacketReader scene = Ask(g, 发送消息类型.进入游戏, w => ann(w.Str(actor)).Int(1).Int(1).Int(0).Str(""));
            Assert.Equal((int)接收消息类型.切换场景, scene.MessageID);
            Assert.Equal(Server.出生场景, scene.Int());
        }
    }
}
