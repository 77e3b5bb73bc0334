// Stands in for the game's server: PVP fights (duels, the ring and the arena): the fighters' hits on each other, the end when one side dies, quits or the arena's time runs out, the ring's stake, the arena settlement and its honour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;

namespace GameServer
{
    /// <summary>
    /// 一场切磋、打擂或竞技场比赛
    /// </summary>
    public class Match
    {
        public 场景类型 Type;
        public Character Owner;         // 擂主
        public readonly List<Character> Players = new List<Character>();
        public readonly Dictionary<Character, long> Damage = new Dictionary<Character, long>();
        public Timer Timer;
    }

    public partial class Character
    {
        public Match 比赛;
        public int 被动技能点, 竞技场胜场;
        public byte 进阶点;
    }

    public partial class Session
    {
        /// <summary>
        /// 双方进入比赛场景（满血）；竞技场到常量表的时间（分钟）结束
        /// </summary>
        void StartMatch(场景类型 t, Character owner, params Character[] players)
        {
            Match m = new Match() { Type = t, Owner = owner };
            int scene = mChara.SceneID;
            foreach (Character c in players)
            {
                m.Players.Add(c);
                m.Damage[c] = 0;
                c.比赛 = m;
                c.HP = c.MaxHP;
                With(c, s => s.ChangeScene(scene, 0, t));
            }
            if (场景类型.竞技场 == t)
                m.Timer = new Timer(_ => { lock (mServer.Lock) EndMatch(m, null, null); }, null, (int)SocietyTables.Const("MAX_ARENA_DELAY") * 60000, Timeout.Infinite);
        }

        /// <summary>
        /// 攻击打中面前攻击距离内的对手；对手死亡时比赛结束
        /// </summary>
        void HitPlayers(bool right, int skillId, int lv)
        {
            Character ch = mChara;
            Match m = ch.比赛;
            if (null == m)
                return;
            Character dead = null;
            战斗事件包 events = new 战斗事件包();
            foreach (Character c in m.Players.Where(c => c != ch && c.HP > 0 && c.SceneID == ch.SceneID && Math.Abs(c.X - ch.X) <= 攻击距离
                && Math.Abs(c.Y - ch.Y) <= 攻击高度 && (right ? c.X >= ch.X : c.X <= ch.X)))
            {
                int dmg = mServer.Rand.Next(Attr(ch, 5, 10), Attr(ch, 6, 15) + 1) * (10 + lv) / 10, lost = Math.Min(c.HP, dmg), now = c.HP -= lost;
                m.Damage[ch] += lost;
                short combo = Combo();
                events.Add(战斗事件.掉血, c.ActorID, w => w.Byte(0).Byte(0).Int(lost).Int(now).Str(ch.ActorID)
                    .Int(0).Int(0).Int(0).Int(skillId).Int(0).Int(0).Byte(0).Long(dmg).Short(combo));
                if (0 == now)
                {
                    events.Add(战斗事件.生物死亡, c.ActorID, w => w.Int(1).Int(0).Str(ch.Name));     // 杀死者：竞技场的左侧提示显示其名字
                    dead = c;
                }
            }
            if (events.Count > 0)
                Broadcast(events.ToPacket(), true);
            if (null != dead)
                EndMatch(m, ch, null);
        }

        /// <summary>
        /// 比赛结束（winner为null时无人胜出，quit为中途退出的人）：竞技场发结算与荣誉，到结算时间回城；切磋与打擂输家付擂台彩金，双方回城
        /// </summary>
        void EndMatch(Match m, Character winner, Character quit)
        {
            if (m.Players.All(c => c.比赛 != m))
                return;
            if (null != m.Timer)
                m.Timer.Dispose();
            m.Players.ForEach(c => c.比赛 = null);
            if (场景类型.竞技场 == m.Type)
            {
                int delay = (int)SocietyTables.Const("MAX_ARENA_DELAY");
                // 中途退出判为逃跑，不得荣誉
                Func<Character, int> honour = c => c == quit ? 0 : (int)SocietyTables.Const(c == winner ? "ARENA_WIN_HONOUR" : "ARENA_LOSE_HONOUR");
                if (null != winner)
                    winner.竞技场胜场++;
                foreach (Character c in m.Players)
                {
                    PacketWriter w = new PacketWriter(接收消息类型.竞技荣誉结算).Int(delay * 1000).Int((int)(c == winner ? ArenaEndType.胜利 : ArenaEndType.失败)).Int(m.Players.Count);
                    foreach (Character o in m.Players)
                        w.Str(o.Name).Int((int)(o == winner ? HonourState.胜利 : o == quit ? HonourState.中途退出 : o.HP > 0 ? HonourState.战斗中 : HonourState.淘汰))
                            .Long(m.Damage[o]).Int(honour(o))
                            .Int(o == winner ? 1 : 0).Int(o == winner && null == quit ? 1 : 0);
                    SendTo(c, w);
                    c.荣誉 += honour(c);
                    With(c, s => s.SendConsume());
                    SendTo(c, new PacketWriter(接收消息类型.竞技场记录信息).Int(c.竞技场胜场).Int(honour(c)).Int(null == winner ? 0 : FightValue(winner)));
                }
                Timer back = null;
                back = new Timer(_ =>
                {
                    lock (mServer.Lock)
                        m.Players.Where(c => c != quit).ToList().ForEach(c => With(c, s => s.BackFromMatch()));
                    back.Dispose();
                }, null, delay * 1000, Timeout.Infinite);
                return;
            }
            Character loser = m.Players.FirstOrDefault(c => c != winner);
            Character owner = m.Owner;
            if (null != owner && null != winner)
            {
                // 输家把擂台彩金（身上不够时有多少付多少）付给赢家；擂主赢了加胜场，输了擂台关闭
                int gold = Math.Min(loser.Gold, owner.擂台元宝);
                long money = Math.Min(loser.Money, owner.擂台银两);
                loser.Gold -= gold;
                loser.Money -= money;
                winner.Gold += gold;
                winner.Money += money;
                if (winner == owner)
                    owner.擂台胜场++;
                else
                {
                    owner.摆擂 = false;
                    With(owner, s => s.Send(new PacketWriter(接收消息类型.自己取消摆擂)));
                }
            }
            foreach (Character c in m.Players)
                With(c, s =>
                {
                    s.SendConsume();
                    s.Prompt(null == winner ? "比赛结束" : winner.Name + "获胜");
                    if (c != quit)
                        s.BackFromMatch();
                });
        }

        /// <summary>
        /// 比赛后回到原场景（城镇），生命回满
        /// </summary>
        void BackFromMatch()
        {
            mChara.HP = mChara.MaxHP;
            ChangeScene(mChara.SceneID, 0, 场景类型.城镇);
        }

        /// <summary>
        /// 比赛中退出（退出按钮或断开）：对手获胜
        /// </summary>
        bool QuitMatch()
        {
            Match m = mChara.比赛;
            if (null == m)
                return false;
            EndMatch(m, m.Players.FirstOrDefault(c => c != mChara), mChara);
            With(mChara, s => s.BackFromMatch());
            return true;
        }
    }
}
