// Stands in for the game's server: tasks (accept, progress by NPC dialogue, kills and collecting, complete with rewards) and skills (learnt by job and level, upgraded), by the game's task and skill tables.
using System;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using Assets.Script.Text;

namespace GameServer
{
    public partial class Session
    {
        #region 技能
        /// <summary>
        /// 学会本职业到了等级的技能（进阶技能只由进阶得到，已进阶的不再学原技能）；被动技能从0级起，由被动技能点升级
        /// </summary>
        void LearnSkills()
        {
            foreach (var row in SocietyTables.Rows("Skill").Where(r => r.I(4) == mChara.Job && r.I(22) <= mChara.Level && !mChara.SkillLv.ContainsKey(r.I(1))
                && !mChara.SkillLv.ContainsKey(r.I(23)) && !Advanced(r.I(1))))
                mChara.SkillLv[row.I(1)] = 1 == row.I(6) ? 0 : 1;
        }

        /// <summary>
        /// 是另一个技能的进阶技能（技能表第23列指向它）
        /// </summary>
        static bool Advanced(int skillId)
        {
            return SocietyTables.Rows("Skill").Any(p => p.I(23) == skillId);
        }

        void SendSkills()
        {
            PacketWriter w = new PacketWriter(接收消息类型.更新技能信息).Int(mChara.SkillLv.Count);
            foreach (var kv in mChara.SkillLv)
                w.Int(kv.Key).Int(kv.Value).Int(kv.Value).Int(SocietyTables.Row("Skill", kv.Key).I(20) * 1000);   // 冷却(毫秒)
            Send(w);
        }

        /// <summary>
        /// 升级：按技能表扣技能经验和铜钱（主动技能按当前等级取，被动技能如技能界面按下一级取并花一个被动技能点，超出列表取最后一项）；进阶：按常量表SKILL_RANKUP_COST（第几次进阶）扣技能经验和铜钱，花一个进阶点，换成进阶技能
        /// </summary>
        void UpgradeSkill(int mode, int skillId)
        {
            int lv;
            var row = SocietyTables.Row("Skill", skillId);
            if (null == row || !mChara.SkillLv.TryGetValue(skillId, out lv))
            {
                Prompt("还没有学会该技能");
                return;
            }
            if (mode == (int)技能强化类型.进阶)
            {
                var costs = SocietyTables.Rows("Const").Find(r => r.S(1) == "SKILL_RANKUP_COST").T(2);
                int n = mChara.SkillLv.Keys.Count(Advanced);      // 已进阶的技能数
                int[] cost = n < costs.Count() ? costs.S(n + 1).Split(',').Select(int.Parse).ToArray() : new[] { 0, 0 };
                if (row.I(23) <= 0 || 0 == mChara.进阶点 || mChara.SkillExp < cost[0] || mChara.Money < cost[1])
                {
                    Prompt(0 == mChara.进阶点 ? "进阶点不足" : row.I(23) <= 0 ? "该技能不能进阶" : mChara.SkillExp < cost[0] ? "技能经验不足" : "铜钱不足");
                    return;
                }
                mChara.进阶点--;
                mChara.SkillExp -= cost[0];
                mChara.Money -= cost[1];
                mChara.SkillLv.Remove(skillId);
                mChara.SkillLv[row.I(23)] = lv;
                SendSkills();
                SendConsume();
                return;
            }
            var exps = row.T(26);
            var moneys = row.T(27);
            if (lv >= row.I(24) || 0 == exps.Count())
            {
                Prompt("技能已到等级上限");
                return;
            }
            int passive = 1 == row.I(6) ? 1 : 0;
            int exp = exps.I(Math.Min(lv + passive, exps.Count())), money = moneys.I(Math.Min(lv + passive, moneys.Count()));
            if (mChara.SkillExp < exp || mChara.Money < money || mChara.被动技能点 < passive)
            {
                Prompt(mChara.SkillExp < exp ? "技能经验不足" : mChara.Money < money ? "铜钱不足" : "被动技能点不足");
                return;
            }
            mChara.被动技能点 -= passive;
            mChara.SkillExp -= exp;
            mChara.Money -= money;
            mChara.SkillLv[skillId] = lv + 1;
            SendSkills();
            SendConsume();
        }
        #endregion

        #region 任务
        /// <summary>
        /// 完成条件 "事件类型:参数:次数"（指定副本内的: "事件类型:副本ID:参数:次数"），次数在最后
        /// </summary>
        static int[][] Conditions(int taskId)
        {
            var conds = SocietyTables.Row("Task", taskId).T(5);
            return Enumerable.Range(1, conds.Count()).Select(i => conds.S(i).Split(':').Select(int.Parse).ToArray()).ToArray();
        }

        /// <summary>
        /// 接任务：主线只接下一个没完成的，其他类型接所有没完成的
        /// </summary>
        void AcceptTasks()
        {
            Character ch = mChara;
            bool main = ch.Tasks.Any(id => 0 == SocietyTables.Row("Task", id).I(2));
            foreach (var row in SocietyTables.Rows("Task"))
            {
                int id = row.I(1);
                if (ch.DoneTasks.Contains(id) || ch.Tasks.Contains(id) || (0 == row.I(2) && main))
                    continue;
                main |= 0 == row.I(2);
                ch.Tasks.Add(id);
                ch.TaskTimes[id] = new int[Conditions(id).Length];
            }
        }

        /// <summary>
        /// 收集道具按背包里的数量算，等级达成按等级
        /// </summary>
        bool TaskDone(int id)
        {
            int[][] conds = Conditions(id);
            for (int i = 0; i < conds.Length; i++)
                if (conds[i][0] == (int)事件类型.收集道具)
                    mChara.TaskTimes[id][i] = Math.Min(conds[i][2], CountItem(conds[i][1]));
                else if (conds[i][0] == (int)事件类型.等级达成)
                    mChara.TaskTimes[id][i] = Math.Min(conds[i][2], mChara.Level);
            return Enumerable.Range(0, conds.Length).All(i => mChara.TaskTimes[id][i] >= conds[i].Last());
        }

        /// <summary>
        /// S2C_UpdateTaskList：任务ID, 状态, 条件(事件类型, 已完成次数, 需要次数)
        /// </summary>
        void SendTasks()
        {
            PacketWriter w = new PacketWriter(接收消息类型.刷新任务信息).Byte((byte)mChara.Tasks.Count);
            foreach (int id in mChara.Tasks)
            {
                int[][] conds = Conditions(id);
                w.Int(id).Byte((byte)(TaskDone(id) ? 任务状态.已完成 : 任务状态.进行中)).Byte((byte)conds.Length);
                for (int i = 0; i < conds.Length; i++)
                    w.Int(conds[i][0]).Int(mChara.TaskTimes[id][i]).Int(conds[i].Last());
            }
            Send(w);
        }

        /// <summary>
        /// 事件推进进行中任务的条件和活跃度任务
        /// </summary>
        void TaskEvent(事件类型 type, params int[] ps)
        {
            VitalityEvent(type, ps[0]);
            bool changed = false;
            foreach (int id in mChara.Tasks)
            {
                int[][] conds = Conditions(id);
                for (int i = 0; i < conds.Length; i++)
                    if (conds[i][0] == (int)type && conds[i].Skip(1).Take(ps.Length).SequenceEqual(ps) && mChara.TaskTimes[id][i] < conds[i].Last())
                    {
                        mChara.TaskTimes[id][i]++;
                        changed = true;
                    }
            }
            if (changed)
                SendTasks();
        }

        /// <summary>
        /// 玩家触发事件：与NPC对话
        /// </summary>
        void TaskAction(int mode, int param)
        {
            if (mode != (int)任务事件类型.对话 || null == SocietyTables.Row("Npc", param))
            {
                Prompt("无效的操作");
                return;
            }
            TaskEvent(事件类型.对话NPC, param);
        }

        /// <summary>
        /// 交任务：条件都完成后交出收集的道具，给奖励（铜钱、元宝、技能经验、本职业的物品、经验），接下一个
        /// </summary>
        void CompleteTask(int id)
        {
            Character ch = mChara;
            if (!ch.Tasks.Contains(id) || !TaskDone(id))
            {
                Prompt("任务还没有完成");
                return;
            }
            var row = SocietyTables.Row("Task", id);
            foreach (int[] c in Conditions(id).Where(c => c[0] == (int)事件类型.收集道具))
                TakeItems(c[1], c[2]);
            ch.Tasks.Remove(id);
            ch.TaskTimes.Remove(id);
            ch.DoneTasks.Add(id);
            ch.Money += row.I(8);
            ch.Gold += row.I(9);
            ch.SkillExp += row.I(11);
            ch.被动技能点 += row.I(10);
            var items = row.T(12 + ch.Job);
            for (int i = 1; i <= items.Count(); i++)
            {
                int[] g = items.S(i).Split(':').Select(int.Parse).ToArray();
                AddItem(g[0], g[1]);
            }
            AcceptTasks();
            SendTasks();
            AddExp(row.I(15));
            VitalityEvent(事件类型.完成主线任务 + row.I(2), 0);    // 主线、支线、日常
        }
        #endregion
    }
}
