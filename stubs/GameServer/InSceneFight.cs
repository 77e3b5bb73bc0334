// Stands in for the game's server: the fight in a scene beside the player's attack (the scene's type, the monsters' attacks, a hosted player's fight, death and relife, the items' buffs, a new wave, the role table's level-up experience).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using MoonSharp.Interpreter;

namespace GameServer
{
    public partial class Character
    {
        public long 总伤害;        // 累计造成的伤害，战斗界面显示
        public int 死亡次数;
        public int 连击;           // 连续击中的次数，相隔不过连击间隔
        public DateTime 上次击中;
        public readonly Dictionary<int, DateTime> Buffs = new Dictionary<int, DateTime>();    // 状态ID -> 结束时间
    }

    public partial class Server
    {
        public const int 怪物攻击间隔 = 1000;    // 毫秒
        public const int 托管攻击间隔 = 500;     // 毫秒，技能表普通攻击的持续
        public const int 连击间隔 = 2000;        // 毫秒，两次击中相隔不过它算连击
        Timer mMonsterTimer, mHostingTimer;

        /// <summary>
        /// 每隔一段时间，在线玩家身边的怪物攻击他；托管的玩家按攻击的节奏出手
        /// </summary>
        void StartMonsters()
        {
            mMonsterTimer = new Timer(_ =>
            {
                lock (Lock)
                    foreach (var kv in 在线.ToList())
                    {
                        kv.Value.MonstersAttack();
                        kv.Value.EndBuffs();
                    }
            }, null, 怪物攻击间隔, 怪物攻击间隔);
            mHostingTimer = new Timer(_ =>
            {
                lock (Lock)
                    foreach (var kv in 在线.ToList())
                        kv.Value.HostedFight();
            }, null, 托管攻击间隔, 托管攻击间隔);
        }
    }

    public partial class Session
    {
        /// <summary>
        /// 场景类型：场景表没有类型一列，刷怪的场景是战斗场景，其余是城镇
        /// </summary>
        static 场景类型 SceneType(int sceneId)
        {
            return Server.场景刷怪.ContainsKey(sceneId) ? 场景类型.副本 : 场景类型.城镇;
        }

        static Table RoleRow(int job, int level)
        {
            return SocietyTables.Rows("Role").Find(r => r.I(1) == job && r.I(2) == level);
        }

        /// <summary>
        /// 一波怪物全部死亡后刷出的新一波，场景里的人都看到
        /// </summary>
        void SendWave()
        {
            List<Monster> ms = SceneMonsters(mChara.SceneID).Where(m => m.HP > 0).ToList();
            if (0 == ms.Count)
                return;
            PacketWriter w = new PacketWriter(接收消息类型.进入场景).Int(ms.Count);
            ms.ForEach(m => ActorInfo(w, m));
            Broadcast(w, true);
        }

        /// <summary>
        /// 攻击距离内活着的怪物打玩家（怪物表的普通攻击技能），生命为0时死亡
        /// </summary>
        public void MonstersAttack()
        {
            Character ch = mChara;
            List<Monster> ms;
            if (null == ch || ch.HP <= 0 || !mServer.Monsters.TryGetValue(Tuple.Create(ch.SceneID, ch.副本实例), out ms))
                return;
            战斗事件包 events = new 战斗事件包();
            try
            {
                foreach (Monster m in ms.Where(m => m.HP > 0 && Math.Abs(m.X - ch.X) <= 攻击距离 && Math.Abs(m.Y - ch.Y) <= 攻击高度 && ch.HP > 0))
                {
                    int skillId = SocietyTables.Row("Enemy", m.EnemyID).T(15).I(1);
                    Broadcast(new PacketWriter(接收消息类型.生物攻击).Str(m.ActorID).Int((int)(m.X < ch.X ? ActorFaceRight.Right : ActorFaceRight.Left))
                        .Int(skillId).Int(1), true);
                    int lost = Math.Min(ch.HP, Math.Max(1, 15 * m.Level - Attr(ch, 8, 5) / 2)), now = ch.HP -= lost;
                    long total = m.总伤害 += lost;
                    events.Add(战斗事件.掉血, ch.ActorID, w => w.Byte(0).Byte(0).Int(lost).Int(now).Str(m.ActorID)
                        .Int(0).Int(0).Int(0).Int(skillId).Int(0).Int(0).Byte(0).Long(total).Short(1));
                    if (0 == ch.HP)
                    {
                        int times = ++ch.死亡次数;
                        events.Add(战斗事件.生物死亡, ch.ActorID, w => w.Int(times).Int(0).Str(m.Name));
                    }
                }
                if (events.Count > 0)
                    Broadcast(events.ToPacket(), true);
                if (0 == ch.HP)
                    CopyDeath();    // 副本里全队死亡且没人能复活即失败
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// 又一次击中：与上次相隔不过连击间隔时连击数加一，否则从1算起（掉血事件带给攻击者的连击提示）
        /// </summary>
        short Combo()
        {
            Character ch = mChara;
            ch.连击 = DateTime.UtcNow - ch.上次击中 <= TimeSpan.FromMilliseconds(Server.连击间隔) ? ch.连击 + 1 : 1;
            ch.上次击中 = DateTime.UtcNow;
            return (short)ch.连击;
        }

        /// <summary>
        /// 托管：走到最近的活着的怪物跟前（寻路），向它出手（冷却好的技能，否则普通攻击），如玩家自己的攻击
        /// </summary>
        public void HostedFight()
        {
            Character ch = mChara;
            List<Monster> ms;
            if (null == ch || !ch.托管 || ch.HP <= 0 || !ch.场景就绪 || !mServer.Monsters.TryGetValue(Tuple.Create(ch.SceneID, ch.副本实例), out ms))
                return;
            Monster m = ms.Where(x => x.HP > 0).OrderBy(x => Math.Abs(x.X - ch.X) + Math.Abs(x.Y - ch.Y)).FirstOrDefault();
            if (null == m)
                return;
            bool right = m.X >= ch.X;
            int skillId = ch.SkillLv.Keys.FirstOrDefault(id => SocietyTables.Row("Skill", id).I(20) > 0 && !CoolingDown(ch, id));
            try
            {
                if (Math.Abs(m.X - ch.X) > 攻击距离 || Math.Abs(m.Y - ch.Y) > 攻击高度)
                    FindWay((int)(m.X + (right ? -攻击距离 : 攻击距离) / 2), (int)m.Y);
                Attack((int)(right ? ActorFaceRight.Right : ActorFaceRight.Left), skillId > 0 ? skillId : -1, 0, true);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// 物品的使用脚本 addBuffD(状态ID, 叠加, 秒)：使用者得到状态（已有的同一状态重新计时），场景里的人看到；没有这样的脚本时返回false
        /// </summary>
        bool AddBuffs(物品 it)
        {
            var scripts = it.Row.T(10);
            战斗事件包 events = new 战斗事件包();
            for (int i = 1; i <= scripts.Count(); i++)
            {
                if (!scripts.S(i).StartsWith("addBuffD("))
                    continue;
                int[] args = ScriptArgs(scripts.S(i));
                mChara.Buffs[args[0]] = DateTime.UtcNow.AddSeconds(args[2]);
                events.Add(战斗事件.增加buff, mChara.ActorID, w => w.Int(args[0]).Long(args[2] * 1000L));
            }
            if (0 == events.Count)
                return false;
            Broadcast(events.ToPacket(), true);
            return true;
        }

        /// <summary>
        /// 到时的状态消失，场景里的人看到
        /// </summary>
        public void EndBuffs()
        {
            Character ch = mChara;
            if (null == ch)
                return;
            战斗事件包 events = new 战斗事件包();
            foreach (var kv in ch.Buffs.Where(kv => kv.Value <= DateTime.UtcNow).ToList())
            {
                ch.Buffs.Remove(kv.Key);
                events.Add(战斗事件.移除buff, ch.ActorID, w => w.Int(kv.Key));
            }
            try
            {
                if (events.Count > 0)
                    Broadcast(events.ToPacket(), true);
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// 按死亡次数的复活花费（常量表的复活道具数或元宝数）
        /// </summary>
        static int RelifeCost(Character ch, string name)
        {
            var costs = SocietyTables.Rows("Const").Find(r => r.S(1) == name).T(2);
            return costs.I(Math.Min(Math.Max(1, ch.死亡次数), costs.Count()));
        }

        /// <summary>
        /// 死了的人付得起复活（复活道具或元宝）
        /// </summary>
        static bool CanRelife(Character ch)
        {
            return ch.Bag.Values.Where(it => it.ID == (int)SocietyTables.Const("RELIFE_COST_ITEM_ID")).Sum(it => it.Count) >= RelifeCost(ch, "RELIFE_COST_ITEM_NUM")
                || ch.Gold >= RelifeCost(ch, "RELIFE_COST_GOLD_NUM");
        }

        /// <summary>
        /// 复活：按死亡次数扣复活道具（常量表），不够时扣元宝；生命回满，场景里的人看到复活
        /// </summary>
        void Relife()
        {
            Character ch = mChara;
            if (ch.HP > 0)
                return;
            if (!TakeItems((int)SocietyTables.Const("RELIFE_COST_ITEM_ID"), RelifeCost(ch, "RELIFE_COST_ITEM_NUM"))
                && !Pay(元宝, RelifeCost(ch, "RELIFE_COST_GOLD_NUM")))
            {
                Prompt("你的" + SocietyTables.Row("Prop", 元宝).S(2) + "不足");     // 游戏自己的说法（SharedShowStrings.你的 + 货币名 + 不足）
                Send(new 战斗事件包().ToPacket());      // 解除锁屏
                return;
            }
            ch.HP = ch.MaxHP;
            战斗事件包 events = new 战斗事件包();
            events.Add(战斗事件.复活, ch.ActorID, w => w);
            events.Add(战斗事件.生命变化, ch.ActorID, w => w.Int(ch.HP).Int(ch.MaxHP));
            Broadcast(events.ToPacket(), true);
            SendConsume();
        }
    }
}
