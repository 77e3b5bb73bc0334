/*
 * Drives the game's TCP network singleton against a real loopback listener that plays the server.
 * Each test connects, then reads or writes raw frames on the accepted socket and pumps engine
 * frames until the recording logic model has received the decoded messages. The constructor starts
 * the listener and registers the recorder before any connection. Dispose unregisters it and closes
 * both ends, so the next test in the "Network" collection starts with the singleton closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Script.Logic.Models;
using Assets.Script.Network.Messages;
using Assets.Script.Network.TcpIP;
using Assets.Script.Tools;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Xunit;

namespace Game.Tests
{
    [Collection("Network")]
    public class NetworkLoopbackTests : IDisposable
    {
        /// <summary>
        /// Stands in for the game's logic model. It keeps every server message the network hands
        /// it, in arrival order, so tests can count and inspect them, and it reports each one as
        /// handled.
        /// </summary>
        class Logic : ILogicModel
        {
            public readonly List<IS2C_Msg> Got = new List<IS2C_Msg>();
            public bool HandleMessage(IS2C_Msg msg) { Got.Add(msg); return true; }
            public void ActiveLogic() { }
        }

        /// <summary>
        /// Port 0 lets the operating system pick a free port; Connect reads the chosen port back
        /// from LocalEndpoint.
        /// </summary>
        readonly TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
        readonly Logic mLogic = new Logic();
        /// <summary>
        /// Server side of the connection, set by Connect. It stays null in a test that never
        /// connects, hence the null check in Dispose.
        /// </summary>
        Socket mServer;
        /// <summary>
        /// One process-wide instance, so its connection and registrations carry over between tests
        /// unless Dispose closes them.
        /// </summary>
        static TcpIPNetwork Net { get { return AutoSingleT<TcpIPNetwork>.Inst; } }

        public NetworkLoopbackTests()
        {
            mListener.Start();
            Net.RegisterRecvDelegate(mLogic);
            _ = TcpIPPacketQueue.Inst;     // the frame's packet queue, as the login logic makes it
        }

        public void Dispose()
        {
            Net.UnRegisterRecvDelegate(mLogic);
            Net.Close();
            if (null != mServer) mServer.Close();
            mListener.Stop();
        }

        /// <summary>
        /// Connects the client as either the login or the game server and asserts the connect call
        /// succeeded. It then accepts the pending connection, which blocks until the client's
        /// connect reaches the listener.
        /// </summary>
        void Connect(bool gameServer)
        {
            int port = ((IPEndPoint)mListener.LocalEndpoint).Port;
            Assert.True(gameServer ? Net.ConnectGameServer("127.0.0.1", port) : Net.ConnectLoginServer("127.0.0.1", port));
            mServer = mListener.AcceptSocket();
        }

        static void Frame() { UnityEngine.EngineLoop.RunFrame(); }

        /// <summary>
        /// Pumps at most 400 frames with a 5 ms pause each, stopping as soon as done returns true.
        /// The final assert fails the test if it never did.
        /// </summary>
        void FramesUntil(Func<bool> done)
        {
            for (int i = 0; i < 400 && !done(); ++i) { Frame(); Thread.Sleep(5); }
            Assert.True(done());
        }

        /// <summary>
        /// Builds one server-to-client frame: a 4-byte length, a flag byte (1 when packed), then
        /// the body of message id and fields, deflated when packed. For example, an unpacked id 203
        /// with no fields is 4 + 1 + 4 = 9 bytes with a length of 5.
        /// </summary>
        static byte[] S2C(bool packed, int id, Action<Stream> fields)
        {
            var body = new MemoryStream();
            body.Write(id);
            fields(body);
            var pkt = new MemoryStream();
            pkt.Write(0);
            pkt.Write((byte)(packed ? 1 : 0));
            // IsStreamOwner false stops the deflater's dispose from closing pkt, which is still
            // needed for the length and ToArray.
            if (packed)
                using (var z = new DeflaterOutputStream(pkt) { IsStreamOwner = false }) body.WriteTo(z);
            else
                body.WriteTo(pkt);
            // Rewinds so the length overwrites the 0 placeholder; the length counts every byte
            // after itself.
            pkt.Position = 0;
            pkt.Write((int)pkt.Length - 4);
            return pkt.ToArray();
        }

        /// <summary>
        /// Reads exactly n bytes, looping because one Receive may return fewer bytes than asked.
        /// </summary>
        byte[] ServerRead(int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n; ) got += mServer.Receive(b, got, n - got, SocketFlags.None);
            return b;
        }

        [Fact]
        public void RequestArrivesAsHeaderIdAndFields()
        {
            Connect(false);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_Login>.Create("acc", "密码"));

            // A client frame has only the length before the body and no flag byte, so the body
            // starts straight at the message id.
            int len = BitConverter.ToInt32(ServerRead(4), 0);
            var body = new MemoryStream(ServerRead(len));
            Assert.Equal(101, body.Read(out int id));
            Assert.Equal("acc", body.Read(out string user));
            Assert.Equal("密码", body.Read(out string psd));
            // Position equal to the length shows nothing follows the two strings.
            Assert.Equal(len, body.Position);
        }

        [Fact]
        public void PlainAndCompressedAnswersReachTheHandlerAndOnlyTheAwaitedOneUnlocks()
        {
            Connect(false);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_Login>.Create("acc", "psd"));
            // A lock-screen request locks the screen until its awaited answer arrives.
            Assert.True(Net.NetMsgScreenLocked);

            mServer.Send(S2C(false, 10000, s => { s.Write((int)S2CPromptMode.错误信息); s.Write("密码错误"); }));
            FramesUntil(() => mLogic.Got.Count == 1);
            var prompt = Assert.IsType<S2C_Prompt>(mLogic.Got[0]);
            Assert.Equal(S2CPromptMode.错误信息, prompt.mode);
            Assert.Equal("密码错误", prompt.Hints);
            // The prompt is not the awaited login answer, so the lock stays.
            Assert.True(Net.NetMsgScreenLocked);

            var heart = S2C(false, 203, s => { });
            var login = S2C(true, 100, s =>
            {
                s.Write("sys"); s.Write(123456789012L); s.Write("uid"); s.Write("sign");
                s.Write(1); s.Write(7); s.Write("127.0.0.1"); s.Write(7001); s.Write("一区"); s.Write((byte)1);
            });
            // Both frames go out in one Send, so the client has to split two frames out of one
            // read, the second of them deflated.
            var both = new byte[heart.Length + login.Length];
            heart.CopyTo(both, 0);
            login.CopyTo(both, heart.Length);
            mServer.Send(both);
            FramesUntil(() => mLogic.Got.Count == 2);
            var answer = Assert.IsType<S2C_LoginOrRegister>(mLogic.Got[1]);
            Assert.Equal(1, answer.packed);
            Assert.Equal("sys", answer.SystemID);
            Assert.Equal(123456789012L, answer.TimeStamp);
            Assert.Equal("uid", answer.UserID);
            var server = Assert.Single(answer.ServerList);
            Assert.Equal(7001, server.serverPort);
            Assert.Equal("一区", server.serverName);
            // The login answer is the awaited one, so it releases the lock.
            Assert.False(Net.NetMsgScreenLocked);
        }

        [Fact]
        public void DroppedGameServerConnectionReachesTheDisconnectPrompt()
        {
            Connect(true);
            Net.SendMessage(C2S_Msg_LockScreen<C2S_Login>.Create("acc", "psd"));
            // Dropping the server end must surface as an error prompt, leave the client
            // disconnected and release the lock taken by the send.
            mServer.Close();
            FramesUntil(() => mLogic.Got.Count == 1);
            var prompt = Assert.IsType<S2C_Prompt>(mLogic.Got[0]);
            Assert.True(prompt.IsError);
            Assert.Equal("与服务器断开连接", prompt.Hints);
            Assert.False(Net.Connected);
            Assert.False(Net.NetMsgScreenLocked);
        }
    }
}
