// Stands in for the game's server: copy scenes, multi-player rooms, trans points, the PVP ring and duels, and the arena queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using MoonSharp.Interpreter;

namespace GameServer
{
    /// <summary>
    /// 多人副本房间，Players[0]是队长
    /// </summary>
    public class Room
    {
        public string ID, Password;
        public int Index, InstID;
        public byte Mode;               // 分配模式
        public readonly List<Character> Players = new List<Character>();
        public readonly List<Character> Ready = new List<Character>();
    }

    public partial class Character
    {
        public Room 房间, 房间邀请;
        public int 副本ID, 副本关卡, 返回场景 = Server.出生场景;
        public string 待提示;           // 场景载入完毕后的提示
        public readonly Dictionary<int, int> 副本次数 = new Dictionary<int, int>(), 购买次数 = new Dictionary<int, int>();
        public readonly List<int> 完成副本 = new List<int>();
        public DateTime 次数日期 = DateTime.UtcNow.Date;
        public bool 摆擂;
        public int 擂台元宝, 擂台银两, 擂台胜场, 荣誉;
        public string 擂台宣言;
        public Character 切磋邀请;
        public DateTime 竞技场CD = DateTime.MinValue;
        public int 清除CD次数;

        /// <summary>今天进入该副本的次数（隔天清零）</summary>
        public int TimesToday(int instId)
        {
            if (次数日期 != DateTime.UtcNow.Date)
            {
                副本次数.Clear();
                购买次数.Clear();
                次数日期 = DateTime.UtcNow.Date;
            }
            return 副本次数.ContainsKey(instId) ? 副本次数[instId] : 0;
        }
    }

    public partial class Server
    {
        public readonly List<Room> 房间 = new List<Room>();
        public readonly List<Character> 竞技场队列 = new List<Character>();
        public int NextRoomIndex = 1;
        public const int 房间人数 = 3;
        public const int 竞技场冷却秒 = 60;
    }

    public partial class Session
    {
        bool HandleRooms(PacketReader p)
        {
            switch ((发送消息类型)p.MessageID)
            {
                case 发送消息类型.创建单人副本: EnterCopyScene(p.Int(), true); break;
                case 发送消息类型.退出副本: LeaveCopyScene(); break;
                case 发送消息类型.购买副本次数: BuyTimes(p.Int()); break;
                case 发送消息类型.通关进传送阵: EnterTransPoint(); break;
                case 发送消息类型.查看副本房间列表: RoomList(p.Int()); break;
                case 发送消息类型.创建多人房间: CreateRoom(p.Int(), p.Str()); break;
                case 发送消息类型.申请进入房间:
                    {
                        int inst = p.Int();
                        string id = p.Str(), psd = p.Str();
                        Room r = string.IsNullOrEmpty(id)     // 快速加入：没有密码、没满的房间，没有时创建一个
                            ? mServer.房间.Find(x => x.InstID == inst && string.IsNullOrEmpty(x.Password) && x.Players.Count < Server.房间人数)
                            : mServer.房间.Find(x => x.ID == id && x.InstID == inst);
                        if (null != r && !string.IsNullOrEmpty(r.Password) && r.Password != psd)
                            Prompt("房间密码错误");
                        else if (null == r && string.IsNullOrEmpty(id))
                            CreateRoom(inst, "");
                        else
                            JoinRoom(r);
                        break;
                    }
                case 发送消息类型.离开副本房间:
                    LeaveRoom();
                    Send(new PacketWriter(接收消息类型.离开副本房间));
                    break;
                case 发送消息类型.房间操作: RoomOperate((房间参数类型)p.Int(), p.Int()); break;
                case 发送消息类型.邀请进房间:
                    {
                        Character c = FindChara(p.Str());
                        if (null == mChara.房间 || null == c || !mServer.在线.ContainsKey(c))
                            Prompt("对方不在线");
                        else if (null != c.房间)
                            Prompt(c.Name + "已在房间中");
                        else
                        {
                            c.房间邀请 = mChara.房间;
                            SendTo(c, new PacketWriter(接收消息类型.邀请进房间).Str(mChara.Name).Int(mChara.房间.InstID).Int(mChara.Level));
                        }
                        break;
                    }
                case 发送消息类型.回复房间邀请:
                    {
                        Room r = mChara.房间邀请;
                        mChara.房间邀请 = null;
                        if (0 == p.Int())
                            JoinRoom(r);
                        else if (null != r)
                            SendTo(r.Players[0], PromptOf(mChara.Name + "拒绝了你的邀请"));
                        break;
                    }
                case 发送消息类型.开始摆擂: StartRing(p.Int(), p.Int(), p.Str()); break;
                case 发送消息类型.取消摆擂:
                    mChara.摆擂 = false;
                    Send(new PacketWriter(接收消息类型.自己取消摆擂));
                    Broadcast(ActorInfo(new PacketWriter(接收消息类型.进入场景).Int(1), mChara));
                    break;
                case 发送消息类型.挑战擂台:
                    {
                        Character c = FindChara(p.Str());
                        if (null == c || !c.摆擂 || !mServer.在线.ContainsKey(c))
                            Prompt("擂台已关闭");
                        else
                            Challenge(c);
                        break;
                    }
                case 发送消息类型.邀请切磋:
                    {
                        Character c = FindChara(p.Str());
                        if (null == c || !mServer.在线.ContainsKey(c))
                            Prompt("对方不在线");
                        else
                            Challenge(c);
                        break;
                    }
                case 发送消息类型.切磋反馈: AnswerDuel((InterchangeMode)p.Int()); break;
                case 发送消息类型.竞技场报名: Signup((ArenaSignup)p.Int()); break;
                case 发送消息类型.重置竞技场CD:
                    mChara.竞技场CD = DateTime.MinValue;
                    mChara.清除CD次数++;
                    SendArena();
                    break;
                default:
                    return HandleAssign(p);
            }
            return true;
        }

        /// <summary>
        /// 在对方的会话里做事（对方已断开时略过）
        /// </summary>
        void With(Character c, Action<Session> a)
        {
            Session s;
            if (!mServer.在线.TryGetValue(c, out s))
                return;
            try { a(s); }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// S2C_ChangeScene：离开当前场景和房间（客户端换场景时关掉房间界面，不发离开），进入新场景的位置（副本ID为0时不在副本；线路为0时不换线）
        /// </summary>
        void ChangeScene(int scene, int inst, 场景类型 t, int line = 0, double x = Server.出生X, double y = Server.出生Y)
        {
            Character ch = mChara;
            LeaveScene();
            LeaveRoom();
            ch.场景就绪 = false;
            ch.SceneID = scene;
            ch.Line = 0 == line ? ch.Line : line;
            ch.X = x;
            ch.Y = y;
            if (0 == inst)
                ch.总伤害 = 0;      // 战斗界面的输出伤害从进入场景算起（进入信息的总伤害为0）
            if (t == 场景类型.城镇)
                ch.托管 = false;    // 回到城镇取消托管，如客户端
            int[][] bps;
            if (!Server.场景刷怪.TryGetValue(scene, out bps))
                bps = new int[0][];
            PacketWriter w = new PacketWriter(接收消息类型.切换场景).Int(scene).Int(inst).Int(0).Int(ch.Line).Double(ch.X).Double(ch.Y)
                .Int(ch.HP).Int(ch.MaxHP).Byte((byte)(ch.HP > 0 ? 0 : 1)).Int(bps.Length);
            for (int i = 0; i < bps.Length; i++)
                w.Int(i).Int(bps[i][1]).Int(bps[i][2]);     // 怪物出生点
            Send(w.Byte((byte)t).Int(ch.擂台胜场).Int(0));
        }

        /// <summary>
        /// 拒绝锁屏等切换场景的请求（进副本、换线）：客户端收到切换场景才解锁，留在原地重新进入这个场景，载入完毕后提示
        /// </summary>
        void Stay(string hints)
        {
            Character ch = mChara;
            ch.待提示 = hints;
            ChangeScene(ch.SceneID, ch.副本ID, 0 == ch.副本ID ? SceneType(ch.SceneID) : InstanceType(ch.副本ID), 0, ch.X, ch.Y);
        }

        #region 副本
        static Table Instance(int id) { return SocietyTables.Row("Instance", id); }

        static 场景类型 InstanceType(int id)
        {
            if (id == (int)SocietyTables.Const("FOREVER_FIGHT_INSTANCE_ID"))
                return 场景类型.无尽挑战;
            if (id == (int)SocietyTables.Const("GOLD_GOD_INSTANCE_ID"))
                return 场景类型.天降财神;
            return 场景类型.副本;
        }

        /// <summary>
        /// 进入副本的检查：副本表的限制等级与每日次数，活动的开放时间（活动表）
        /// </summary>
        string CanEnter(Character ch, int instId)
        {
            Table row = Instance(instId);
            if (null == row)
                return "副本不存在";
            if (null != ActivityRow(instId) && !ActivityOpen(ActivityRow(instId)))
                return "活动未开放";
            if (ch.Level < SocietyTables.Int(row, 7))
                return "等级不足" + SocietyTables.Int(row, 7) + "级";
            if (ch.TimesToday(instId) >= SocietyTables.Int(row, 8) + (ch.购买次数.ContainsKey(instId) ? ch.购买次数[instId] : 0))
                return "今日进入次数已满";
            return null;
        }

        /// <param name="locked">客户端锁屏等着切换场景</param>
        void EnterCopyScene(int instId, bool locked = false)
        {
            string error = CanEnter(mChara, instId);
            if (null != error)
            {
                if (locked)
                    Stay(error);
                else
                    Prompt(error);
                return;
            }
            if (0 == mChara.副本ID)
                mChara.返回场景 = mChara.SceneID;
            LeaveSettlement();
            mChara.副本次数[instId] = mChara.TimesToday(instId) + 1;
            mChara.副本ID = instId;
            mChara.副本关卡 = 0;
            CopyStart();
            ChangeScene(InstanceScene(instId, 0), instId, InstanceType(instId));
            SendChapters();
        }

        /// <summary>
        /// 副本进度：按章节表开放的普通、精英、试炼章节（已通关到第几个副本），今日次数与购买次数
        /// </summary>
        void SendChapters()
        {
            Character ch = mChara;
            ch.TimesToday(0);
            PacketWriter w = new PacketWriter(接收消息类型.副本进度信息);
            foreach (副本类型 t in new[] { 副本类型.普通副本, 副本类型.精英副本, 副本类型.试炼副本 })
            {
                List<Table> chaps = SocietyTables.Rows("Chapter").FindAll(r => SocietyTables.Int(r, 5) == (int)t && (3 == SocietyTables.Int(r, 4) || ch.Job == SocietyTables.Int(r, 4))
                    && ch.Level >= SocietyTables.Int(r, 8) && r.Get(6).Table.Values.All(v => ch.完成副本.Contains((int)v.Number)));
                w.Short((short)chaps.Count);
                foreach (Table r in chaps)
                    w.Int(SocietyTables.Int(r, 1)).Int(r.Get(9).Table.Values.TakeWhile(v => ch.完成副本.Contains((int)v.Number)).Count());
            }
            foreach (Dictionary<int, int> times in new[] { ch.副本次数, ch.购买次数 })
            {
                w.Short((short)times.Count);
                foreach (var kv in times)
                    w.Int(kv.Key).Int(kv.Value);
            }
            Send(w.Int((int)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds));    // 试炼重置倒计时
        }

        /// <summary>
        /// 购买副本次数：VIP表里该类副本按已购次数的价格（次:元宝）
        /// </summary>
        void BuyTimes(int instId)
        {
            Table row = Instance(instId), vip = SocietyTables.Row("VIP", mChara.VipLevel);
            场景类型 st = InstanceType(instId);
            int col = 9 + (int)(场景类型.无尽挑战 == st ? VIP特权购买类型.无尽挑战 : 场景类型.天降财神 == st ? VIP特权购买类型.天降财神
                : null != row && (int)副本类型.精英副本 == SocietyTables.Int(row, 5) ? VIP特权购买类型.精英副本 : VIP特权购买类型.试炼副本);
            mChara.TimesToday(instId);
            int bought = mChara.购买次数.ContainsKey(instId) ? mChara.购买次数[instId] : 0;
            string price = null == row || null == vip ? null : vip.Get(col).Table.Values.Select(v => v.String.Split(':'))
                .Where(a => int.Parse(a[0]) == bought + 1).Select(a => a[1]).FirstOrDefault();
            if (null == price || (int)副本类型.普通副本 == SocietyTables.Int(row, 5) && 场景类型.副本 == st)
                Prompt("今日可购买次数已经耗尽");
            else if (int.Parse(price) > mChara.Gold)
                Prompt("元宝不足");
            else
            {
                mChara.Gold -= int.Parse(price);
                mChara.购买次数[instId] = bought + 1;
                SendConsume();
                SendChapters();
            }
        }

        static int InstanceScene(int instId, int step)
        {
            Table scenes = Instance(instId).Get(10).Table;
            return step < scenes.Length ? (int)scenes.Get(step + 1).Number : -1;
        }

        /// <summary>
        /// 退出副本（副本外的战斗场景也一样）回城；死亡状态退出的人回城时复活；留下的队友再看是否全队失败
        /// </summary>
        void LeaveCopyScene()
        {
            List<Character> rest = Team(mChara).FindAll(c => c != mChara);
            LeaveSettlement();
            if (QuitMatch() || (0 == mChara.副本ID && SceneType(mChara.SceneID) == 场景类型.城镇))
                return;
            mChara.副本ID = 0;
            if (rest.Count > 0)
                With(rest[0], s => s.CopyDeath());
            if (mChara.HP <= 0)
                mChara.HP = mChara.MaxHP;
            ChangeScene(mChara.返回场景, 0, 场景类型.城镇);
        }

        /// <summary>
        /// 通关后进传送阵：副本的下一个场景，最后一个场景之后回城
        /// </summary>
        void EnterTransPoint()
        {
            int next = 0 == mChara.副本ID ? -1 : InstanceScene(mChara.副本ID, mChara.副本关卡 + 1);
            if (next < 0)
            {
                if (0 != mChara.副本ID && !mChara.完成副本.Contains(mChara.副本ID))
                    mChara.完成副本.Add(mChara.副本ID);
                mChara.副本ID = 0;
                ChangeScene(mChara.返回场景, 0, 场景类型.城镇);
                SendChapters();
                return;
            }
            mChara.副本关卡++;
            ChangeScene(next, mChara.副本ID, InstanceType(mChara.副本ID));
        }
        #endregion

        #region 房间
        static PacketWriter RoomPlayers(PacketWriter w, Room r, bool inRoom)
        {
            w.Byte((byte)r.Players.Count);
            for (int i = 0; i < r.Players.Count; i++)
            {
                Character c = r.Players[i];
                w.Byte((byte)i).Str(c.Name).Short((short)c.Level).Byte((byte)c.Job).Byte(c.VipLevel).Int(FightValue(c))
                    .Byte((byte)(r.Ready.Contains(c) ? 1 : 0));
                if (inRoom)
                    w.Byte(0);          // 武器镶嵌属性数
            }
            return w;
        }

        void RoomList(int instId)
        {
            List<Room> rooms = mServer.房间.FindAll(r => r.InstID == instId);
            PacketWriter w = new PacketWriter(接收消息类型.查看副本房间列表).Int(instId).Short((short)rooms.Count);
            foreach (Room r in rooms)
                RoomPlayers(w.Str(r.ID).Int(r.Index).Int(0).Byte((byte)(string.IsNullOrEmpty(r.Password) ? 0 : 1)).Byte(r.Mode), r, false);
            Send(w);
        }

        /// <summary>
        /// 房间里的每个人收到房间信息
        /// </summary>
        void SendRoom(Room r)
        {
            foreach (Character c in r.Players.ToList())
                SendTo(c, RoomPlayers(new PacketWriter(接收消息类型.进入副本房间).Str(r.ID).Int(r.Index).Int(0).Int(r.InstID).Str(r.Password).Byte(r.Mode), r, true));
        }

        void CreateRoom(int instId, string psd)
        {
            string error = null != mChara.房间 ? "已在房间中" : CanEnter(mChara, instId);
            if (null != error)
            {
                Prompt(error);
                return;
            }
            Room r = new Room() { Index = mServer.NextRoomIndex++, InstID = instId, Password = psd ?? "" };
            r.ID = "R" + r.Index;
            r.Players.Add(mChara);
            mServer.房间.Add(r);
            mChara.房间 = r;
            SendRoom(r);
        }

        void JoinRoom(Room r)
        {
            string error = null == r || !mServer.房间.Contains(r) ? "房间不存在" : null != mChara.房间 ? "已在房间中"
                : r.Players.Count >= Server.房间人数 ? "房间已满" : CanEnter(mChara, r.InstID);
            if (null != error)
            {
                Prompt(error);
                return;
            }
            r.Players.Add(mChara);
            mChara.房间 = r;
            SendRoom(r);
        }

        /// <summary>
        /// 离开房间：没人时房间解散，否则其余的人收到房间信息（队长离开时下一位成为队长）
        /// </summary>
        void LeaveRoom()
        {
            Room r = mChara.房间;
            if (null == r)
                return;
            mChara.房间 = null;
            r.Players.Remove(mChara);
            r.Ready.Remove(mChara);
            if (0 == r.Players.Count)
                mServer.房间.Remove(r);
            else
                SendRoom(r);
        }

        void RoomOperate(房间参数类型 t, int param)
        {
            Room r = mChara.房间;
            if (null == r)
                return;
            bool leader = r.Players[0] == mChara;
            switch (t)
            {
                case 房间参数类型.队长更新分配模式:
                    // 请求不带模式，游戏只在选了另一种模式时发送：换成另一种
                    if (leader)
                        r.Mode = (byte)(分配模式.掷点分配 == (分配模式)r.Mode ? 分配模式.队长分配 : 分配模式.掷点分配);
                    break;
                case 房间参数类型.队长踢出:
                    if (!leader || param <= 0 || param >= r.Players.Count)
                        return;
                    With(r.Players[param], s =>
                    {
                        s.LeaveRoom();
                        s.Send(new PacketWriter(接收消息类型.离开副本房间));
                    });
                    return;
                case 房间参数类型.队员准备:
                    if (!r.Ready.Remove(mChara))
                        r.Ready.Add(mChara);
                    break;
                case 房间参数类型.队长开始:
                    if (!leader)
                        return;
                    if (r.Players.Skip(1).Any(c => !r.Ready.Contains(c)))
                    {
                        Prompt("还有队员没有准备");
                        return;
                    }
                    mServer.房间.Remove(r);
                    foreach (Character c in r.Players)
                    {
                        c.房间 = null;
                        With(c, s => s.EnterCopyScene(r.InstID));
                        c.队伍 = r;
                    }
                    return;
                case 房间参数类型.离开:
                    LeaveRoom();
                    Send(new PacketWriter(接收消息类型.离开副本房间));
                    return;
                default:
                    return;
            }
            SendRoom(r);
        }
        #endregion

        #region 擂台, 切磋, 竞技场
        /// <summary>
        /// 摆擂：等级与押金（元宝、银两）在常量表的范围内，且不超过身上的
        /// </summary>
        void StartRing(int gold, int money, string tips)
        {
            Character ch = mChara;
            if (ch.Level < SocietyTables.Const("RING_MIN_LEVEL"))
                Prompt("等级不足" + SocietyTables.Const("RING_MIN_LEVEL") + "级，不能摆擂");
            else if (gold < 0 || money < 0 || gold > ch.Gold || money > ch.Money)
                Prompt("元宝或银两不足");
            else if (gold > 0 && (gold < SocietyTables.Const("RING_MIN_GOLD") || gold > SocietyTables.Const("RING_MAX_GOLD"))
                || money > 0 && (money < SocietyTables.Const("RING_MIN_SILVER") || money > SocietyTables.Const("RING_MAX_SILVER")))
                Prompt("押金不在范围内");
            else
            {
                ch.摆擂 = true;
                ch.擂台元宝 = gold;
                ch.擂台银两 = money;
                ch.擂台宣言 = tips;
                Send(new PacketWriter(接收消息类型.自己摆擂成功));
                Broadcast(ActorInfo(new PacketWriter(接收消息类型.进入场景).Int(1), ch));     // 场景里的人看到擂台
            }
        }

        /// <summary>
        /// 挑战擂台／邀请切磋：对方收到挑战者的名字、职业、等级、战力
        /// </summary>
        void Challenge(Character c)
        {
            if (c == mChara)
                return;
            c.切磋邀请 = mChara;
            SendTo(c, new PacketWriter(接收消息类型.邀请切磋).Str(mChara.Name).Byte((byte)mChara.Job).Int(mChara.Level).Int(FightValue(mChara)));
        }

        /// <summary>
        /// 回复挑战：同意时双方进入擂台（摆擂者）或切磋场景
        /// </summary>
        void AnswerDuel(InterchangeMode mode)
        {
            Character c = mChara.切磋邀请;
            mChara.切磋邀请 = null;
            if (null == c)
                return;
            if (InterchangeMode.Accepted != mode)
            {
                SendTo(c, PromptOf(mChara.Name + "拒绝了你的挑战"));
                return;
            }
            StartMatch(mChara.摆擂 ? 场景类型.擂台 : 场景类型.切磋, mChara.摆擂 ? mChara : null, mChara, c);
        }

        void SendArena()
        {
            int cd = Math.Max(0, (int)(mChara.竞技场CD - DateTime.UtcNow).TotalMilliseconds);
            Send(new PacketWriter(接收消息类型.竞技场报名).Int((int)(mServer.竞技场队列.Contains(mChara) ? ArenaSignup.Start : ArenaSignup.Stop))
                .Int(cd).Int(mChara.清除CD次数));
        }

        /// <summary>
        /// 竞技场报名：排队，凑够两人时双方进入竞技场（之后冷却）
        /// </summary>
        void Signup(ArenaSignup mode)
        {
            List<Character> q = mServer.竞技场队列;
            if (ArenaSignup.Start != mode)
                q.Remove(mChara);
            else if (mChara.Level < SocietyTables.Const("ARENA_JOIN_LEVEL"))
                Prompt("等级不足" + SocietyTables.Const("ARENA_JOIN_LEVEL") + "级，不能报名");
            else if (mChara.竞技场CD <= DateTime.UtcNow && !q.Contains(mChara))
                q.Add(mChara);
            SendArena();
            if (q.Count < 2)
                return;
            Character[] two = { q[0], q[1] };
            q.RemoveRange(0, 2);
            foreach (Character c in two)
            {
                c.竞技场CD = DateTime.UtcNow.AddSeconds(Server.竞技场冷却秒);
                With(c, s => s.SendArena());     // 已出队列（冷却中）：报名按钮回来
                SendTo(c, new PacketWriter(接收消息类型.竞技场倒计时).Int(0).Int((int)SocietyTables.Const("MAX_ARENA_DELAY")));
            }
            StartMatch(场景类型.竞技场, null, two);
        }
        #endregion
    }
}
