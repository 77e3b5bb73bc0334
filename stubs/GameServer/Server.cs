// Stands in for the game's server: listens on 127.0.0.1 (login port and game port) and keeps accounts and characters in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class Account
    {
        public string Name, Password, UserID;
        public readonly List<Character> Characters = new List<Character>();
    }

    public partial class Character
    {
        public string ActorID, Name;
        public int Job, Level = 1, SceneID = Server.出生场景, Line = 1;
        public double X = Server.出生X, Y = Server.出生Y;
        public int HP, Energy;
        public long Exp, Money;
        public int Gold, SkillExp;
        public readonly List<int> Tasks = new List<int>();      // 进行中的任务ID

        public int MaxHP { get { return 100 + 20 * (Level - 1); } }
        public int MaxEnergy { get { return 100; } }
    }

    /// <summary>
    /// 登陆服务器发给客户端的登陆凭证
    /// </summary>
    public class Ticket
    {
        public Account Account;
        public string SysID;
        public long Time;
    }

    public partial class Server
    {
        public const int 默认登陆端口 = 7000;   // 场景00/01 的 服务器端口号
        public const int 默认游戏端口 = 7001;
        public const int 出生场景 = 100;
        public const double 出生X = 400, 出生Y = 600;

        public readonly object Lock = new object();
        public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        public readonly Dictionary<string, Account> PlatformAccounts = new Dictionary<string, Account>();  // 按SDK编号#平台用户ID
        public readonly Dictionary<string, Character> Characters = new Dictionary<string, Character>();   // 按角色名
        public readonly Dictionary<string, Ticket> Tickets = new Dictionary<string, Ticket>();            // 按签名
        public int NextID = 10001;

        TcpListener mLogin, mGame;
        public int LoginPort { get { return ((IPEndPoint)mLogin.LocalEndpoint).Port; } }
        public int GamePort { get { return ((IPEndPoint)mGame.LocalEndpoint).Port; } }

        /// <summary>
        /// 端口为0时由系统分配
        /// </summary>
        public void Start(int loginPort, int gamePort)
        {
            mLogin = Listen(loginPort);
            mGame = Listen(gamePort);
            Update = new UpdateHttp(this, loginPort == 0 ? 0 : loginPort + 2);
            StartMonsters();
        }

        public void Stop()
        {
            mLogin.Stop();
            mGame.Stop();
            mMonsterTimer.Dispose();
            mHostingTimer.Dispose();
        }

        TcpListener Listen(int port)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() => Accept(l)) { IsBackground = true }.Start();
            return l;
        }

        void Accept(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                Session session = null;
                try
                {
                    session = new Session(this, c.GetStream());
                    byte[] body;
                    while (null != (body = PacketReader.ReadFrame(c.GetStream())))
                        session.Handle(new PacketReader(body));
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }   // 客户端连上即断开
                if (null != session)
                    session.LeftScene();
                if (null != session)
                    session.Closed();
            }
        }

        static void Main(string[] args)
        {
            Server s = new Server();
            s.Start(args.Length > 0 ? int.Parse(args[0]) : 默认登陆端口, args.Length > 1 ? int.Parse(args[1]) : 默认游戏端口);
            Console.WriteLine("GameServer: login 127.0.0.1:{0}, game 127.0.0.1:{1}", s.LoginPort, s.GamePort);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
