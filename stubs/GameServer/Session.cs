// Stands in for the game's server: one client's connection, the dispatch by message id and the answers from login to the first map.
using System;
using System.IO;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Text;

namespace GameServer
{
    public partial class Session
    {
        public const int 密码最短 = 6;

        readonly Server mServer;
        readonly Stream mStream;
        Character mChara;

        public Session(Server server, Stream stream)
        {
            mServer = server;
            mStream = stream;
        }

        public void Handle(PacketReader p)
        {
            lock (mServer.Lock)
            {
                switch ((发送消息类型)p.MessageID)
                {
                    case 发送消息类型.注册账号: Register(p.Str(), p.Str()); break;
                    case 发送消息类型.登陆游戏: Login(p.Str(), p.Str()); break;
                    case 发送消息类型.登陆SDK: LoginSDK(p.Str(), p.Str(), p.Int()); break;
                    case 发送消息类型.角色列表:
                        {
                            p.Int();    // version
                            Account a = CheckTicket(p);
                            if (null != a)
                                SendCharaList(a);
                            break;
                        }
                    case 发送消息类型.创建角色: CreateChara(CheckTicket(p), p.Str(), p.Int()); break;
                    case 发送消息类型.进入游戏:
                        {
                            string actorId = p.Str();
                            EnterGame(CheckTicket(p), actorId);
                            break;
                        }
                    case 发送消息类型.心跳包: Send(new PacketWriter(接收消息类型.心跳包)); break;
                    case 发送消息类型.场景加载完毕: SceneReady(); break;
                    default:
                        if (!HandleInScene(p) && !HandleSociety(p))
                            Console.WriteLine("GameServer: 未处理的消息 " + p.MessageID);
                        break;
                }
            }
        }

        void Send(PacketWriter w)
        {
            byte[] frame = w.ToFrame();
            mStream.Write(frame, 0, frame.Length);
        }

        void Prompt(string hints)
        {
            Send(new PacketWriter(接收消息类型.提示信息).Int((int)S2CPromptMode.错误信息).Str(hints));
        }

        #region 登陆服务器
        void Register(string name, string password)
        {
            if (mServer.Accounts.ContainsKey(name))
            {
                Prompt("账号已存在");
                return;
            }
            if (string.IsNullOrEmpty(name) || null == password || password.Length < 密码最短)
            {
                Prompt("账号不能为空，密码不能少于" + 密码最短 + "位");
                return;
            }
            Account a = new Account() { Name = name, Password = password, UserID = (mServer.NextID++).ToString() };
            mServer.Accounts.Add(name, a);
            SendLogined(a);
        }

        void Login(string name, string password)
        {
            Account a;
            if (!mServer.Accounts.TryGetValue(name, out a) || a.Password != password)
            {
                Prompt("账号或密码错误");
                return;
            }
            SendLogined(a);
        }

        /// <summary>
        /// 平台登陆（用户ID、会话凭证、SDK编号）：平台用户的账号，第一次登陆时建立
        /// </summary>
        void LoginSDK(string userID, string sessionId, int sdk)
        {
            Account a;
            if (!mServer.PlatformAccounts.TryGetValue(sdk + "#" + userID, out a))
                mServer.PlatformAccounts.Add(sdk + "#" + userID, a = new Account() { Name = userID, UserID = (mServer.NextID++).ToString() });
            SendLogined(a);
        }

        /// <summary>
        /// S2C_LoginOrRegister：登陆凭证与服务器列表，随后断开连接
        /// </summary>
        void SendLogined(Account a)
        {
            Ticket t = new Ticket() { Account = a, SysID = "1", Time = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond };
            string sign = Guid.NewGuid().ToString("N");
            mServer.Tickets[sign] = t;
            Send(new PacketWriter(接收消息类型.注册登录).Str(t.SysID).Long(t.Time).Str(a.UserID).Str(sign)
                .Int(1)
                .Int(1).Str("127.0.0.1").Int(mServer.GamePort).Str("本地服务器").Byte((byte)服务器状态.流畅));
            mStream.Close();
        }
        #endregion

        #region 游戏服务器
        /// <summary>
        /// 读出登陆凭证（userID, sysID, time, sign），核对登陆服务器发出的凭证
        /// </summary>
        Account CheckTicket(PacketReader p)
        {
            string userID = p.Str(), sysID = p.Str();
            long time = p.Long();
            string sign = p.Str();
            Ticket t;
            if (!mServer.Tickets.TryGetValue(sign, out t) || t.SysID != sysID || t.Time != time
                || (!string.IsNullOrEmpty(userID) && userID != t.Account.UserID))
            {
                Prompt("登陆验证失败，请重新登陆");
                return null;
            }
            return t.Account;
        }

        /// <summary>
        /// S2C_CharacterList：新建的角色在前
        /// </summary>
        void SendCharaList(Account a)
        {
            PacketWriter w = new PacketWriter(接收消息类型.角色列表).Int(a.Characters.Count);
            for (int i = a.Characters.Count - 1; i >= 0; i--)
            {
                Character c = a.Characters[i];
                w.Str(c.ActorID).Int(c.Job).Str(c.Name).Int(c.Level).Int(c.Job);   // avatarID
            }
            Send(w);
        }

        void CreateChara(Account a, string name, int job)
        {
            if (null == a)
                return;
            if (string.IsNullOrEmpty(name))
            {
                Prompt("角色名不能为空");
                return;
            }
            if (mServer.Characters.ContainsKey(name))
            {
                Prompt("角色名已存在");
                return;
            }
            Character c = new Character() { ActorID = (mServer.NextID++).ToString(), Name = name, Job = job };
            c.HP = c.MaxHP;
            c.Energy = c.MaxEnergy;
            a.Characters.Add(c);
            mServer.Characters.Add(name, c);
            SendCharaList(a);
        }

        void EnterGame(Account a, string actorId)
        {
            if (null == a)
                return;
            mChara = a.Characters.Find(c => c.ActorID == actorId);
            if (null == mChara)
            {
                Prompt("角色不存在");
                return;
            }
            Character ch = mChara;
            // S2C_ChangeScene
            Send(new PacketWriter(接收消息类型.切换场景).Int(ch.SceneID).Int(0).Int(0).Int(ch.Line).Double(ch.X).Double(ch.Y)
                .Int(ch.HP).Int(ch.MaxHP).Byte((byte)(ch.HP > 0 ? 0 : 1))
                .Int(0)                 // 怪物出生点数
                .Byte((byte)SceneType(ch.SceneID)).Int(0)       // 擂台胜场
                .Int(DateTime.MinValue == ch.下线时间 || ch.Level < SocietyTables.Const("OEXP_OPEN_LEVEL") ? 0 : (int)(DateTime.UtcNow - ch.下线时间).TotalSeconds)); // 离线修炼时间：游戏据此领取离线经验
            SendConsume();
            // PlayerCombatInfo
            Send(CombatInfo(new PacketWriter(接收消息类型.更新战斗属性), ch));
            // 背包与装备栏
            Send(new PacketWriter(接收消息类型.刷新背包).Byte(0).Short(60).Short(0));
            Send(new PacketWriter(接收消息类型.刷新背包).Byte(2).Short(0).Short(0));
            // 技能
            SendSkills();
            // 任务
            PacketWriter w = new PacketWriter(接收消息类型.刷新任务信息).Byte((byte)ch.Tasks.Count);
            foreach (int id in ch.Tasks)
                w.Int(id).Byte(0).Byte(0);
            Send(w);
            Entered();
        }

        static int FightValue(Character ch)
        {
            return ch.MaxHP + 30 * ch.Level;
        }

        /// <summary>
        /// 场景加载完毕：S2C_SceneReady，再通知玩家自己进入场景
        /// </summary>
        void SceneReady()
        {
            if (null == mChara)
                return;
            Character ch = mChara;
            ch.场景就绪 = true;
            ch.副本实例 = 0 == ch.副本ID ? ch.比赛 : (object)ch.队伍 ?? ch;     // 载入完毕才进入（房间的队伍在进副本之后才记下）
            Send(new PacketWriter(接收消息类型.场景加载完毕).Int(0));
            Send(ActorInfo(new PacketWriter(接收消息类型.进入场景).Int(1), ch));
            EnterScene();
            CopyStageReady();
            if (null != ch.待提示)
                Prompt(ch.待提示);
            ch.待提示 = null;
        }
        #endregion
    }
}
