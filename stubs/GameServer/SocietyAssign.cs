// Stands in for the game's server: a copy scene's stage clear and its settlement, the items of the instance table assigned by dice or by the leader (a single player gets them all), the activity copies' waves and results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;
using MoonSharp.Interpreter;

namespace GameServer
{
    /// <summary>
    /// 副本结算：队伍、副本产出的物品、每件物品的归属与掷点
    /// </summary>
    public class Settlement
    {
        public int InstID;
        public bool Victory;
        public 分配模式 Mode;
        public Character Leader;
        public DateTime Start = DateTime.UtcNow;
        public Timer Timer;             // 分配时间到，再到离开时间
        public bool 分配结束;
        public readonly List<Character> Players = new List<Character>();
        public readonly List<物品> Items = new List<物品>();
        public readonly Dictionary<int, Character> Owners = new Dictionary<int, Character>();
        public readonly Dictionary<int, Dictionary<Character, byte>> Points = new Dictionary<int, Dictionary<Character, byte>>();   // 0为放弃
    }

    public partial class Character
    {
        public Room 队伍;               // 从房间开始的副本
        public Settlement 结算;
        public long 副本伤害;           // 这次副本里造成的伤害
        public int 副本击杀, 副本经验, 副本铜钱, 无尽波数;
        public DateTime 副本开始;
        public bool 场景就绪;             // 切换场景后，客户端报告载入完毕之前不在场景里
    }

    public partial class Server
    {
        public static int 分配时间 = 30000, 离开时间 = 60000;   // 毫秒
        public const int 无尽挑战波数 = 3, 财神铜钱 = 100;      // 天降财神每只怪按等级给的铜钱
    }

    public partial class Session
    {
        bool HandleAssign(PacketReader p)
        {
            Settlement st = mChara.结算;
            switch ((发送消息类型)p.MessageID)
            {
                case 发送消息类型.分配掷点:
                    {
                        short idx = p.Short();
                        掷点选择模式 mode = (掷点选择模式)p.Byte();
                        if (null == st || 分配模式.掷点分配 != st.Mode || idx < 0 || idx >= st.Items.Count || st.Points[idx].ContainsKey(mChara))
                            return true;
                        st.Points[idx][mChara] = (byte)(掷点选择模式.投掷 == mode ? mServer.Rand.Next(1, 101) : 0);
                        Resolve(st);
                        return true;
                    }
                case 发送消息类型.分配物品:
                    {
                        short idx = p.Short();
                        string id = p.Str();
                        Character to = null == st ? null : st.Players.Find(c => c.ActorID == id);
                        if (null == to || st.Leader != mChara || idx < 0 || idx >= st.Items.Count || st.Owners.ContainsKey(idx))
                            return true;
                        Give(st, idx, to);
                        SendSettlement(st);
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// 副本场景加载完毕或打死怪物后：场景里没有活着的怪物即为通关，有下一关时同场景的人看到传送阵，最后一关结算；
        /// 无尽挑战打完一波刷下一波，打完最后一波与天降财神一样先送活动结果再结算
        /// </summary>
        void CopyStageReady()
        {
            Character ch = mChara;
            if (null == ch || 0 == ch.副本ID || SceneMonsters(ch.SceneID).Any(m => m.HP > 0) || null != ch.结算 && ch.结算.InstID == ch.副本ID)
                return;
            场景类型 t = InstanceType(ch.副本ID);
            if (场景类型.无尽挑战 == t && ++ch.无尽波数 < Server.无尽挑战波数)
                NextWave();
            else if (场景类型.副本 == t && InstanceScene(ch.副本ID, ch.副本关卡 + 1) >= 0)
                Broadcast(new PacketWriter(接收消息类型.通关后显示传送阵), true);
            else
            {
                if (场景类型.副本 != t)
                    ActivityResults(t);
                Settle(true);
            }
        }

        /// <summary>
        /// 进入副本时清零这次副本的记录，无尽挑战从第1波开始
        /// </summary>
        void CopyStart()
        {
            Character ch = mChara;
            ch.副本伤害 = ch.总伤害 = 0;
            ch.副本击杀 = ch.副本经验 = ch.副本铜钱 = ch.无尽波数 = 0;
            ch.副本开始 = DateTime.UtcNow;
            if (场景类型.无尽挑战 == InstanceType(ch.副本ID))
                Send(new PacketWriter(接收消息类型.无尽挑战波数).Int(1));
        }

        /// <summary>
        /// 副本里打中怪物：记下伤害；打死时记下击杀和经验（同击杀给的经验），天降财神里按怪物等级得到铜钱
        /// </summary>
        void CopyHit(Monster m, int lost)
        {
            Character ch = mChara;
            if (0 == ch.副本ID)
                return;
            ch.副本伤害 += lost;
            if (0 != m.HP)
                return;
            ch.副本击杀++;
            ch.副本经验 += 20 * m.Level;
            if (场景类型.天降财神 == InstanceType(ch.副本ID))
            {
                ch.副本铜钱 += Server.财神铜钱 * m.Level;
                ch.Money += Server.财神铜钱 * m.Level;
            }
        }

        /// <summary>
        /// 副本里的玩家死亡或离开：队伍里在这个副本的人都死了、又没人付得起复活即失败，失败的结算没有物品
        /// </summary>
        public void CopyDeath()
        {
            Character ch = mChara;
            if (null != ch && 0 != ch.副本ID && Team(ch).All(c => c.HP <= 0 && !CanRelife(c)))
                Settle(false);
        }

        /// <summary>
        /// 队伍里还在这个副本的在线的人（单人副本只有自己）
        /// </summary>
        List<Character> Team(Character ch)
        {
            return null == ch.队伍 ? new List<Character> { ch }
                : ch.队伍.Players.Where(c => c.副本ID == ch.副本ID && mServer.在线.ContainsKey(c)).ToList();
        }

        /// <summary>
        /// 无尽挑战的下一波：刷出场景的怪物，同场景的人看到怪物进入和波数
        /// </summary>
        void NextWave()
        {
            Character ch = mChara;
            List<Monster> ms = SceneMonsters(ch.SceneID, true);
            PacketWriter w = new PacketWriter(接收消息类型.进入场景).Int(ms.Count);
            ms.ForEach(m => ActorInfo(w, m));
            Broadcast(w, true);
            Team(ch).ForEach(c => c.无尽波数 = ch.无尽波数);
            Broadcast(new PacketWriter(接收消息类型.无尽挑战波数).Int(ch.无尽波数 + 1), true);
        }

        /// <summary>
        /// 活动结果：无尽挑战（波数，每人的击杀、经验、伤害），天降财神（每人得到的元宝、铜钱、用时秒数、各类掉落）
        /// </summary>
        void ActivityResults(场景类型 t)
        {
            List<Character> team = Team(mChara);
            PacketWriter w = new PacketWriter(场景类型.无尽挑战 == t ? 接收消息类型.无尽挑战结算 : 接收消息类型.天降财神结算).Byte((byte)team.Count);
            foreach (Character c in team)
            {
                if (场景类型.无尽挑战 == t)
                    w.Str(c.Name).Int(c.副本击杀).Int(c.副本经验).Long(c.副本伤害);
                else
                    w.Str(c.Name).Int(0).Int(c.副本铜钱).Int((int)(DateTime.UtcNow - c.副本开始).TotalSeconds).Byte(0);
            }
            foreach (Character c in team)
            {
                if (场景类型.无尽挑战 == t)
                    SendTo(c, new PacketWriter(接收消息类型.无尽挑战波数).Int(mChara.无尽波数));
                SendTo(c, w);
            }
        }

        /// <summary>
        /// 结算：队伍里还在这个副本的人通关（或失败），通关时副本表的产出（物品名）按房间的分配模式分配，一个人时都归他
        /// </summary>
        void Settle(bool victory)
        {
            Character ch = mChara;
            List<Character> team = Team(ch);
            if (team.Any(c => null != c.结算 && c.结算.InstID == ch.副本ID))
                return;
            Settlement st = new Settlement() { InstID = ch.副本ID, Victory = victory, Leader = team[0], Mode = null == ch.队伍 ? 分配模式.掷点分配 : (分配模式)ch.队伍.Mode };
            st.Players.AddRange(team);
            foreach (string name in victory ? SocietyTables.Str(Instance(ch.副本ID), 15).Split('、') : new string[0])
            {
                Table item = SocietyTables.Rows("Item").Find(r => SocietyTables.Str(r, 2) == name);
                if (null == item)
                    continue;
                st.Points[st.Items.Count] = new Dictionary<Character, byte>();
                st.Items.Add(new 物品() { ID = SocietyTables.Int(item, 1), Count = 1 });
            }
            for (int i = 0; 1 == team.Count && i < st.Items.Count; i++)
                Give(st, i, ch);
            foreach (Character c in team)
            {
                c.结算 = st;
                if (victory && !c.完成副本.Contains(st.InstID))
                    c.完成副本.Add(st.InstID);
                With(c, s => s.SendChapters());
                if (victory)
                    With(c, s => s.VitalityEvent(Assets.Script.LuaSupport.LuaDataTable.事件类型.通关任意副本, 0));
            }
            SendSettlement(st);
            st.Timer = new Timer(_ => { lock (mServer.Lock) TimeUp(st); }, null, Server.分配时间, Server.离开时间 - Server.分配时间);
        }

        /// <summary>
        /// 结算的倒计时到：分配时间到时替没掷点的人掷点、队长没分的物品随机给队伍里的一个人；离开时间到时还在结算里的人回城
        /// </summary>
        void TimeUp(Settlement st)
        {
            if (st.分配结束)
            {
                st.Timer.Dispose();
                st.Players.ToList().ForEach(c => With(c, s => s.LeaveCopyScene()));
                return;
            }
            st.分配结束 = true;
            for (int i = 0; i < st.Items.Count && st.Players.Count > 0; i++)
                if (分配模式.掷点分配 == st.Mode)
                    st.Players.FindAll(c => !st.Points[i].ContainsKey(c)).ForEach(c => st.Points[i][c] = (byte)mServer.Rand.Next(1, 101));
                else if (!st.Owners.ContainsKey(i))
                    Give(st, i, st.Players[mServer.Rand.Next(st.Players.Count)]);
            Resolve(st);
        }

        void Give(Settlement st, int idx, Character to)
        {
            st.Owners[idx] = to;
            With(to, s => s.AddItem(st.Items[idx].ID, st.Items[idx].Count));
        }

        /// <summary>
        /// 掷点：还在结算里的人都掷过或放弃后，点数最高的人得到物品
        /// </summary>
        void Resolve(Settlement st)
        {
            for (int i = 0; i < st.Items.Count; i++)
            {
                var pts = st.Points[i];
                if (分配模式.掷点分配 != st.Mode || st.Owners.ContainsKey(i) || st.Players.Any(c => !pts.ContainsKey(c)))
                    continue;
                var best = pts.Where(kv => kv.Value > 0 && st.Players.Contains(kv.Key)).OrderByDescending(kv => kv.Value).FirstOrDefault();
                if (null != best.Key)
                    Give(st, i, best.Key);
            }
            SendSettlement(st);
        }

        /// <summary>
        /// 离开副本时退出结算（没掷的物品不再等他）
        /// </summary>
        void LeaveSettlement()
        {
            Settlement st = mChara.结算;
            mChara.结算 = null;
            mChara.队伍 = null;
            if (null != st && st.Players.Remove(mChara) && st.Players.Count > 0)
                Resolve(st);
        }

        /// <summary>
        /// S2C_CastDictBalanceAssign／S2C_LeaderBalanceAssign：倒计时、胜利、队长、队员、物品、每件物品的归属（与掷点）
        /// </summary>
        void SendSettlement(Settlement st)
        {
            int passed = (int)(DateTime.UtcNow - st.Start).TotalMilliseconds;
            if (passed >= Server.离开时间)
                return;     // 离开时间已到：还在的人正被送回城，不再发没有剩余时间的结算
            bool dice = 分配模式.掷点分配 == st.Mode;
            PacketWriter w = new PacketWriter(dice ? 接收消息类型.结算掷点分配 : 接收消息类型.结算队长分配)
                .Int(Math.Max(0, Server.分配时间 - passed)).Int(Math.Max(0, Server.离开时间 - passed)).Byte((byte)(st.Victory ? 1 : 0)).Str(st.Leader.ActorID).Byte((byte)st.Players.Count);
            foreach (Character c in st.Players)
            {
                w.Str(c.ActorID).Str(c.Name);
                if (!dice)
                    w.Long(c.副本伤害);
            }
            w.Short((short)st.Items.Count);
            for (int i = 0; i < st.Items.Count; i++)
                ItemInfo(w, (short)i, st.Items[i]);
            w.Short((short)st.Items.Count);
            for (int i = 0; i < st.Items.Count; i++)
            {
                w.Short((short)i).Byte((byte)(st.Owners.ContainsKey(i) ? 1 : 0)).Str(st.Owners.ContainsKey(i) ? st.Owners[i].Name : "");
                if (!dice)
                    continue;
                var pts = st.Points[i];
                List<Character> can = st.Owners.ContainsKey(i) ? new List<Character>() : st.Players.Where(c => !pts.ContainsKey(c)).ToList();
                w.Byte((byte)can.Count);
                can.ForEach(c => w.Str(c.ActorID));
                w.Byte((byte)pts.Count);
                foreach (var kv in pts)
                    w.Str(kv.Key.Name).Byte(kv.Value);
            }
            foreach (Character c in st.Players.ToList())
                SendTo(c, w);
        }
    }
}
