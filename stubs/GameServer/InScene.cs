// Stands in for the game's server: the answers inside a map scene (moving, fighting, drops, NPCs, tasks, chat, bag, equipment, skills).
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;

namespace GameServer
{
    public partial class Session
    {
        public const double 攻击距离 = 200, 攻击高度 = 100;

        bool HandleInScene(PacketReader p)
        {
            if (null == mChara)
                return false;
            switch ((发送消息类型)p.MessageID)
            {
                case 发送消息类型.生物移动: Move(p.Int(), Float(p), Float(p), p.Double()); break;
                case 发送消息类型.生物跳跃: Jump(Float(p), Float(p), p.Int()); break;
                case 发送消息类型.寻路: FindWay(p.Int(), p.Int()); break;
                case 发送消息类型.强制拉回: break;             // 客户端被拉回后的通知，位置以服务器为准
                case 发送消息类型.生物攻击: Attack(p.Int(), p.Int(), p.Int()); break;
                case 发送消息类型.副本复活: Relife(); break;
                case 发送消息类型.托管: Hosting(p.Int()); break;
                case 发送消息类型.信息查询: ViewInfo(p.Str()); break;
                case 发送消息类型.发起聊天: Chat(p); break;
                case 发送消息类型.使用物品: UseItem((short)p.Int()); break;
                case 发送消息类型.出售物品: SellItem((short)p.Int(), p.Int()); break;
                case 发送消息类型.购买商城物品: BuyItem(p.Int(), p.Int(), p.Str()); break;
                case 发送消息类型.更换装备: ChangeEquip(p.Int(), p.Int()); break;
                case 发送消息类型.强化装备: Intensify(p.Int(), p.Int(), Ints(p)); break;
                case 发送消息类型.洗练装备: Fail("该装备没有可洗练的词缀", (装备背包类型)p.Int(), p.Int()); break;
                case 发送消息类型.购买赌博物品: BuyGamble(p.Int()); break;
                case 发送消息类型.装备分解: Resolve((short)p.Int()); break;
                case 发送消息类型.装备镶嵌: Inlay(p.Int(), (short)p.Int(), p.Int(), p.Int()); break;
                case 发送消息类型.摘除镶嵌: UnInlay(p.Int(), p.Int(), p.Int()); break;
                case 发送消息类型.宝石合成: ComposeGem(p.Int(), p.Int()); break;
                case 发送消息类型.装备打孔: OpenSlot(p.Int(), p.Int()); break;
                case 发送消息类型.交任务: CompleteTask(p.Int()); break;
                case 发送消息类型.任务动作: TaskAction(p.Int(), p.Int()); break;
                case 发送消息类型.技能强化操作: UpgradeSkill(p.Int(), p.Int()); break;
                default: return false;
            }
            return true;
        }

        /// <summary>
        /// 位置取整到像素：走了整数个单位的浮点误差（599.9998）不让攻击距离差那一点
        /// </summary>
        static float Float(PacketReader p)
        {
            return (float)Math.Round(BitConverter.ToSingle(BitConverter.GetBytes(p.Int()), 0));
        }

        static int[] Ints(PacketReader p)
        {
            int[] vs = new int[p.Int()];
            for (int i = 0; i < vs.Length; i++)
                vs[i] = p.Int();
            return vs;
        }

        #region 场景里的人
        /// <summary>
        /// 同一场景同一副本实例（副本与比赛外同一线路：队伍与对手可来自不同线路）的其他在线角色（场景已载入完毕的）
        /// </summary>
        IEnumerable<Character> Others()
        {
            return mServer.在线.Keys.Where(c => c != mChara && c.SceneID == mChara.SceneID && (c.Line == mChara.Line || null != c.副本实例) && c.场景就绪 && c.副本实例 == mChara.副本实例).ToList();
        }

        void Broadcast(PacketWriter w, bool self = false)
        {
            foreach (Character c in Others())
                SendTo(c, w);
            if (self)
                Send(w);
        }

        /// <summary>
        /// 进入场景信息：玩家
        /// </summary>
        static PacketWriter ActorInfo(PacketWriter w, Character ch)
        {
            w.Str(ch.ActorID).Str(ch.Name).Int(ch.Job).Int(0).Int(ch.Level).Double(ch.X).Double(ch.Y)
                .Byte(0).Double(0).Byte(0)                      // 飞行, 垂直速度, 移动
                .Int(ch.HP).Int(ch.MaxHP).Int(ch.Energy).Int(ch.MaxEnergy).Byte((byte)(ch.HP > 0 ? 0 : 1)).Byte(0)
                .Byte(0)                                        // 武器镶嵌属性数
                .Double(0.3).Int(FightValue(ch)).Long(ch.总伤害).Byte((byte)(ch.托管 ? 1 : 0)).Byte(ch.VipLevel)  // 移动速度, 战斗力, 总伤害, 托管, VIP等级
                .Byte(0).Byte((byte)(ch.摆擂 ? 1 : 0));         // 摄魂数, 摆擂
            if (ch.摆擂)
                w.Int(ch.擂台元宝).Int(ch.擂台银两).Str(ch.擂台宣言 ?? string.Empty);
            return w.Int(ch.擂台胜场);
        }

        /// <summary>
        /// PlayerCombatInfo
        /// </summary>
        static PacketWriter CombatInfo(PacketWriter w, Character ch)
        {
            w.Int(ch.MaxHP).Int(ch.MaxEnergy)
                .Int(Attr(ch, 5, 10)).Int(Attr(ch, 6, 15)).Int(Attr(ch, 8, 5))   // 攻击, 防御
                .Int(100).Int(10).Int(0).Double(0.05).Int(0).Double(1.5).Double(0); // 命中, 闪避, 致命, 暴击率, 暴击等级, 暴击强度, 吸血率
            for (int i = 0; i < 9; i++)
                w.Int(0);               // 水火雷 攻击与抗性
            for (int i = 0; i < 8; i++)
                w.Double(0);            // 击飞、减速、灼烧、致盲 触发与抵抗
            return w.Double(0.3).Int(FightValue(ch));
        }

        /// <summary>
        /// 属性：每级的基础值加身上装备的该项（装备表的列，按强化等级的提升比例）和镶嵌的宝石的该项
        /// </summary>
        static int Attr(Character ch, int col, int perLevel)
        {
            return perLevel * ch.Level + (int)ch.Equips.Values.Sum(it =>
            {
                var up = SocietyTables.Rows("EquipUpgrade").Find(r => r.I(1) == it.ID && r.I(2) == it.Strong);
                return SocietyTables.Row("Equip", it.ID).Get(col).Number * (null == up ? 1 : up.Get(3).Number) + Gems(it, col);
            });
        }

        /// <summary>
        /// 进入场景信息：怪物（怪物ID不为0）
        /// </summary>
        static PacketWriter ActorInfo(PacketWriter w, Monster m)
        {
            return w.Str(m.ActorID).Str(m.Name).Int(0).Int(m.EnemyID).Int(m.Level).Double(m.X).Double(m.Y)
                .Byte(0).Double(0).Byte(0)
                .Int(m.HP).Int(m.MaxHP).Int(0).Int(0).Byte(0).Byte(0)
                .Byte(0)
                .Double(m.Speed).Int(m.MaxHP).Long(0).Byte(0).Byte(0)
                .Byte(0).Byte(0).Int(0);
        }

        /// <summary>
        /// 场景加载完毕后：互相通知进入；刷怪，送上背包、技能、物品冷却、商城和任务
        /// </summary>
        void EnterScene()
        {
            Character ch = mChara;
            LearnSkills();
            AcceptTasks();
            SendBag();
            SendSkills();
            SendItemCD();
            SendMall();
            SendGamble();
            SendTasks();

            List<Monster> ms = SceneMonsters(ch.SceneID, true).Where(m => m.HP > 0).ToList();
            List<Character> others = Others().ToList();
            if (others.Count + ms.Count > 0)
            {
                PacketWriter w = new PacketWriter(接收消息类型.进入场景).Int(others.Count + ms.Count);
                foreach (Character c in others)
                    ActorInfo(w, c);
                foreach (Monster m in ms)
                    ActorInfo(w, m);
                Send(w);
            }
            Broadcast(ActorInfo(new PacketWriter(接收消息类型.进入场景).Int(1), ch));
        }

        void LeaveScene()
        {
            Broadcast(new PacketWriter(接收消息类型.离开场景).Str(mChara.ActorID));
        }

        /// <summary>
        /// 连接断开：同场景的人看到离开（角色已由另一个连接进入游戏时，他还在）
        /// </summary>
        public void LeftScene()
        {
            lock (mServer.Lock)
                if (null != mChara && mServer.在线.ContainsKey(mChara) && mServer.在线[mChara] == this)
                    LeaveScene();
        }

        /// <summary>
        /// 场景（副本里是这个副本实例）的怪物，全部死亡后有人进入时重新刷出
        /// </summary>
        List<Monster> SceneMonsters(int sceneId, bool enter = false)
        {
            List<Monster> ms;
            if (!mServer.Monsters.TryGetValue(Tuple.Create(sceneId, mChara.副本实例), out ms))
                mServer.Monsters[Tuple.Create(sceneId, mChara.副本实例)] = ms = new List<Monster>();
            int[][] spawns;
            if ((enter || 0 == ms.Count) && ms.All(m => m.HP <= 0) && Server.场景刷怪.TryGetValue(sceneId, out spawns))
            {
                ms.Clear();
                foreach (int[] s in spawns)
                {
                    var row = SocietyTables.Row("Enemy", s[0]);
                    int lv = row.I(3);
                    ms.Add(new Monster()
                    {
                        ActorID = "m" + (mServer.NextID++), EnemyID = s[0], Name = row.S(2), Level = lv, HP = 50 * lv, MaxHP = 50 * lv,
                        X = s[1], Y = s[2], Speed = row.I(8) * 1e-3, DropRule = s[3]
                    });
                }
            }
            return ms;
        }
        #endregion

        #region 移动与战斗
        void Move(int dir, float x, float y, double speed, bool self = false)
        {
            mChara.X = x;
            mChara.Y = y;
            Broadcast(new PacketWriter(接收消息类型.生物移动).Str(mChara.ActorID).Int(dir).Double(x).Double(y).Double(speed), self);
        }

        /// <summary>
        /// 寻路：走到目标点（向目标的方向移动，到达后停下），自己和同场景的人都看到
        /// </summary>
        void FindWay(int x, int y)
        {
            Move(x < mChara.X ? 1 : 2, x, y, 0, true);
            Move(0, x, y, 0, true);
        }

        void Jump(float x, float y, int step)
        {
            mChara.X = x;
            mChara.Y = y;
            Broadcast(new PacketWriter(接收消息类型.生物跳跃).Str(mChara.ActorID).Double(x).Double(y).Int(step));
        }

        /// <summary>
        /// 野外挂机的开始/停止，同场景的人都看到；托管中由服务器替玩家战斗（HostedFight）
        /// </summary>
        void Hosting(int mode)
        {
            mChara.托管 = mode == (int)HostingMode.Start;
            Broadcast(new PacketWriter(接收消息类型.托管).Str(mChara.ActorID).Int(mode), true);
        }

        /// <summary>
        /// 查看在线玩家的信息：等级、经验、战斗属性与身上的装备
        /// </summary>
        void ViewInfo(string actorId)
        {
            Character c = mServer.在线.Keys.FirstOrDefault(k => k.ActorID == actorId);
            if (null == c)
            {
                Prompt("对方不在线");
                return;
            }
            PacketWriter w = CombatInfo(new PacketWriter(接收消息类型.信息查询).Str(c.Name).Int(c.Level).Byte((byte)c.Job).Long(c.Exp)
                .Int(c.SkillExp).Int(c.擂台胜场).Str(""), c).Short((short)c.Equips.Count);
            foreach (var kv in c.Equips)
                ItemInfo(w, kv.Key, kv.Value);
            Send(w);
        }

        /// <summary>
        /// 战斗事件：byte类型, 目标ID, 各类型的字段
        /// </summary>
        class 战斗事件包
        {
            readonly List<Action<PacketWriter>> mEvents = new List<Action<PacketWriter>>();
            public int Count { get { return mEvents.Count; } }

            public void Add(战斗事件 t, string actorId, Func<PacketWriter, PacketWriter> fields)
            {
                mEvents.Add(w => fields(w.Byte((byte)t).Str(actorId)));
            }

            public PacketWriter ToPacket()
            {
                PacketWriter w = new PacketWriter(接收消息类型.战斗事件).Short((short)mEvents.Count);
                mEvents.ForEach(e => e(w));
                return w;
            }
        }

        /// <summary>
        /// 技能还在冷却中
        /// </summary>
        static bool CoolingDown(Character ch, int skillId)
        {
            DateTime cd;
            return ch.SkillCD.TryGetValue(skillId, out cd) && cd > DateTime.UtcNow;
        }

        /// <summary>
        /// 攻击（普通攻击的技能ID为-1）：确认（攻击反馈），广播攻击动作，打中面前攻击距离内的怪物；怪物死亡时给经验、掉落并推进击杀任务
        /// </summary>
        void Attack(int face, int skillId, int code, bool hosted = false)
        {
            Character ch = mChara;
            int lv = 0;
            bool ok = ch.HP > 0 && (skillId <= 0 || (ch.SkillLv.TryGetValue(skillId, out lv) && !CoolingDown(ch, skillId)));
            if (ok && skillId > 0)
                ch.SkillCD[skillId] = DateTime.UtcNow.AddSeconds(SocietyTables.Row("Skill", skillId).I(20));
            if (!hosted)
                Send(new PacketWriter(接收消息类型.攻击反馈).Int(code).Byte((byte)(ok ? 1 : 0)));
            if (!ok)
                return;
            Broadcast(new PacketWriter(接收消息类型.生物攻击).Str(ch.ActorID).Int(face).Int(Math.Max(0, skillId)).Int(lv), hosted);   // 普通攻击(-1)广播为0；托管时替玩家出手，他自己也看到

            bool right = face != (int)ActorFaceRight.Left;     // 客户端的技能方向默认2，向右
            HitPlayers(right, skillId, lv);
            战斗事件包 events = new 战斗事件包();
            List<Monster> ms = SceneMonsters(ch.SceneID).ToList();
            foreach (Monster m in ms)
            {
                double dx = m.X - ch.X;
                if (m.HP <= 0 || Math.Abs(dx) > 攻击距离 || Math.Abs(m.Y - ch.Y) > 攻击高度 || (right ? dx < 0 : dx > 0))
                    continue;
                int dmg = mServer.Rand.Next(Attr(ch, 5, 10), Attr(ch, 6, 15) + 1) * (10 + lv) / 10;   // 攻击力, 技能每级加一成
                int lost = Math.Min(m.HP, dmg), now = m.HP -= lost;
                CopyHit(m, lost);
                long total = ch.总伤害 += lost;
                short combo = Combo();
                events.Add(战斗事件.掉血, m.ActorID, w => w.Byte(0).Byte(0).Int(lost).Int(now).Str(ch.ActorID)
                    .Int(0).Int(0).Int(0).Int(skillId).Int(0).Int(0).Byte(0).Long(total).Short(combo));   // 累计伤害, 连击
                if (0 == m.HP)
                {
                    events.Add(战斗事件.生物死亡, m.ActorID, w => w.Int(1).Int(0).Str(ch.ActorID));
                    foreach (int[] drop in Drop(m.DropRule))
                        if (AddItem(drop[0], drop[1]))
                            events.Add(战斗事件.获得道具, ch.ActorID, w => w.Int((int)m.X).Int((int)m.Y).Int(drop[0]).Int(drop[1]));
                    TaskEvent(事件类型.击杀怪物, m.EnemyID);
                    if (0 != ch.副本ID)
                        TaskEvent(事件类型.指定副本内杀指定怪次数, ch.副本ID, m.EnemyID);
                }
            }
            if (events.Count > 0)
                Broadcast(events.ToPacket(), true);
            foreach (Monster m in ms.Where(m => 0 == m.HP))
            {
                AddExp(20 * m.Level);
                m.HP = -1;      // 已结算
                Broadcast(new PacketWriter(接收消息类型.离开场景).Str(m.ActorID), true);
                CopyStageReady();
            }
            if (ms.Count > 0 && ms.All(m => m.HP < 0) && 0 == ch.副本ID)
            {
                SceneMonsters(ch.SceneID, true);    // 副本外刷出下一波
                SendWave();
            }
        }

        /// <summary>
        /// 按掉落规则：若干掉落组，每组按权重抽若干物品
        /// </summary>
        List<int[]> Drop(int ruleId)
        {
            List<int[]> drops = new List<int[]>();
            var rule = SocietyTables.Row("DropRule", ruleId);
            if (null == rule)
                return drops;
            var groups = rule.T(4);
            for (int n = mServer.Rand.Next(rule.I(2), rule.I(3) + 1); n > 0; n--)
            {
                var list = SocietyTables.Row("DropList", groups.I(mServer.Rand.Next(groups.Count()) + 1));
                for (int k = mServer.Rand.Next(list.I(2), list.I(3) + 1); k > 0; k--)
                {
                    int roll = mServer.Rand.Next(list.I(6));
                    for (int i = 1; i <= list.T(5).Count(); roll -= list.T(5).I(i), i++)
                        if (roll < list.T(5).I(i))
                        {
                            drops.Add(new[] { list.T(4).I(i), 1 });
                            break;
                        }
                }
            }
            return drops;
        }

        /// <summary>
        /// 加经验，满角色表该等级的升级所需经验升一级（升级事件，生命回满，重发战斗属性，告诉在线的好友）；角色表没有下一级时不再升级
        /// </summary>
        void AddExp(long exp)
        {
            Character ch = mChara;
            ch.Exp += exp;
            战斗事件包 events = new 战斗事件包();
            while (null != RoleRow(ch.Job, ch.Level + 1) && ch.Exp >= RoleRow(ch.Job, ch.Level).I(10))
            {
                ch.Exp -= RoleRow(ch.Job, ch.Level).I(10);
                ch.Level++;
                ch.HP = ch.MaxHP;
                var role = SocietyTables.Rows("Role").Find(r => r.I(1) == ch.Job && r.I(2) == ch.Level);
                ch.进阶点 += (byte)(null == role ? 0 : role.I(8));     // 角色表的升级给予进阶点
                int lv = ch.Level;
                events.Add(战斗事件.升级, ch.ActorID, w => w.Int(lv));
            }
            if (events.Count > 0)
            {
                Broadcast(events.ToPacket(), true);
                LearnSkills();
                SendSkills();
                Send(CombatInfo(new PacketWriter(接收消息类型.更新战斗属性), ch));
                TellFriends();
            }
            SendConsume();
        }
        #endregion

        #region 聊天
        /// <summary>
        /// 聊天：世界发给所有在线的人，当前发给同场景的人，组队发给同房间的人，私聊发给对方和自己；"@g 场景ID"切换场景
        /// </summary>
        void Chat(PacketReader p)
        {
            聊天频道 channel = (聊天频道)p.Byte();
            p.Str();            // 对方ID
            string target = p.Str(), msg = p.Str(), face = p.Str();
            List<物品> items = new List<物品>();
            for (int n = p.Byte(); n > 0; n--)
            {
                byte bag = p.Byte();
                short index = p.Short();
                p.Short();
                物品 it = Find(bag == 0 ? 装备背包类型.背包 : 装备背包类型.身上, index);
                if (null != it)
                    items.Add(it);
            }

            int sceneId;
            if (channel == 聊天频道.当前 && msg.StartsWith("@g ") && int.TryParse(msg.Substring(3), out sceneId))
            {
                var row = SocietyTables.Row("Scene", sceneId);
                if (null == row || 1 == row.I(3))
                    Prompt("未知的场景");
                else
                {
                    LeaveScene();
                    ChangeScene(sceneId, 0, SceneType(sceneId));
                }
                return;
            }

            Character ch = mChara;
            PacketWriter w = new PacketWriter(接收消息类型.接收聊天).Byte((byte)channel).Str(ch.ActorID).Str(ch.Name).Str(target)
                .Byte((byte)ch.Job).Byte(ch.VipLevel).Str(msg).Str(face).Short((short)items.Count);
            foreach (物品 it in items)
                ItemInfo(w, (short)items.IndexOf(it), it);
            switch (channel)
            {
                case 聊天频道.世界:
                    foreach (Character c in mServer.在线.Keys.ToList())
                        SendTo(c, w);
                    break;
                case 聊天频道.当前:
                    Broadcast(w, true);
                    break;
                case 聊天频道.私聊:
                    Character to = mServer.在线.Keys.FirstOrDefault(c => c.Name == target);
                    if (null == to)
                    {
                        Prompt(target + "不在线");
                        return;
                    }
                    SendTo(to, w);
                    if (to != mChara)
                        Send(w);
                    break;
                case 聊天频道.帮派: Prompt("你还没有加入帮派"); break;
                case 聊天频道.组队:
                    if (null == ch.房间)
                        Prompt("你还没有队伍");
                    else
                        ch.房间.Players.ForEach(c => SendTo(c, w));
                    break;
                default: Prompt("不能在该频道发言"); break;
            }
        }
        #endregion
    }
}
