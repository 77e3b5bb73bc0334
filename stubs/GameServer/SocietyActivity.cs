// Stands in for the game's server: activities (the activity copy scenes of the instance table), day-to-day login gifts, vitality and the online gifts.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.Network.Messages;
using Assets.Script.Shared;
using MoonSharp.Interpreter;

namespace GameServer
{
    public partial class Character
    {
        public int 登录天数, 活跃度;
        public DateTime 登录日期 = DateTime.MinValue;
        public readonly List<int> 已领登录奖励 = new List<int>(), 已领活跃度奖励 = new List<int>();
        public readonly Dictionary<int, int> 活跃度次数 = new Dictionary<int, int>();     // 活跃度任务ID -> 已完成次数
        public int 在线礼包序号;
        public DateTime 在线礼包时间;     // 下一个在线礼包可领的时间
    }

    public partial class Server
    {
        /// <summary>在线礼包：依次在线多少秒后可领的礼包 {秒数, 物品ID}（进入游戏时重新计时）</summary>
        public static readonly int[][] 在线礼包 = { new[] { 10, 4001 }, new[] { 30, 5001 } };
    }

    public partial class Session
    {
        bool HandleActivity(PacketReader p)
        {
            switch ((发送消息类型)p.MessageID)
            {
                case 发送消息类型.获取活动列表: ActivityList(); break;
                case 发送消息类型.获取活动信息: ActivityInfo(p.Int()); break;
                case 发送消息类型.点击连接:
                    {
                        int id = p.Int();
                        p.Int();
                        if (null != Activities().Find(r => SocietyTables.Int(r, 1) == id))
                            EnterCopyScene(id);
                        break;
                    }
                case 发送消息类型.领取连登陆奖励:
                    {
                        int day = p.Int();
                        if (NotRewardedDays().Contains(day))
                        {
                            mChara.已领登录奖励.Add(day);
                            foreach (DynValue v in SocietyTables.Row("D2DLoginGift", day).Get(2 + mChara.Job).Table.Values)
                                AddItem((int)v.Table.Get(1).Number, (int)v.Table.Get(2).Number);    // 本职业的礼品
                        }
                        else
                            Prompt("不能领取该奖励");
                        SendDay2Day();
                        break;
                    }
                case 发送消息类型.领取在线礼包:
                    if (mChara.在线礼包序号 < Server.在线礼包.Length && DateTime.UtcNow >= mChara.在线礼包时间)
                    {
                        AddItem(Server.在线礼包[mChara.在线礼包序号++][1], 1);
                        OnlineGift(true);
                    }
                    else
                    {
                        Prompt("还不能领取在线礼包");
                        OnlineGift(false);
                    }
                    break;
                case 发送消息类型.领取活跃度奖励:
                    {
                        int vit = p.Int();
                        Table gift = SocietyTables.Row("VitalityGift", vit);
                        if (null != gift && vit <= mChara.活跃度 && !mChara.已领活跃度奖励.Contains(vit))
                        {
                            mChara.已领活跃度奖励.Add(vit);
                            AddItem((int)gift.Get(2).Table.Get(1 + mChara.Job).Number, 1);    // 本职业的礼包
                        }
                        else
                            Prompt("活跃度不足");
                        SendDay2Day();
                        break;
                    }
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 活动：副本表里不属于系列（系列ID为0）的副本，开放时间、类型与奖励见活动表
        /// </summary>
        static List<Table> Activities()
        {
            return SocietyTables.Rows("Instance").FindAll(r => 0 == SocietyTables.Int(r, 9));
        }

        /// <summary>活动表里该活动的行</summary>
        static Table ActivityRow(int id) { return SocietyTables.Row("Activity", id); }

        /// <summary>
        /// 开放中：今天在开始、结束日期之间（日期为空即每天），此刻在开始、结束时间之间
        /// </summary>
        static bool ActivityOpen(Table a)
        {
            DateTime now = DateTime.Now;
            string d = now.ToString("yyyy/MM/dd"), t = now.ToString("HH:mm");
            return (a.S(3) == "" || string.CompareOrdinal(a.S(3), d) <= 0) && (a.S(4) == "" || string.CompareOrdinal(d, a.S(4)) <= 0)
                && string.CompareOrdinal(a.S(5), t) <= 0 && string.CompareOrdinal(t, a.S(6)) < 0;
        }

        void ActivityList()
        {
            List<Table> acts = Activities();
            PacketWriter w = new PacketWriter(接收消息类型.获取活动列表).Int(acts.Count);
            foreach (Table r in acts)
            {
                Table a = ActivityRow(SocietyTables.Int(r, 1));
                w.Int(SocietyTables.Int(r, 1)).Str(SocietyTables.Str(r, 2)).Byte((byte)a.I(2))
                    .Str(a.S(3) == "" ? "" : a.S(3) + " ").Str(a.S(4) == "" ? "" : a.S(4) + " ").Str(a.S(5)).Str(a.S(6)).Byte(0);
            }
            Send(w);
        }

        void ActivityInfo(int id)
        {
            Table r = Activities().Find(x => SocietyTables.Int(x, 1) == id);
            if (null == r)
            {
                Prompt("活动不存在");
                return;
            }
            场景类型 t = InstanceType(id);
            活动绑定功能类型 func = 场景类型.无尽挑战 == t ? 活动绑定功能类型.无尽挑战 : 场景类型.天降财神 == t ? 活动绑定功能类型.天降财神 : 活动绑定功能类型.无;
            Table a = ActivityRow(id);
            Send(new PacketWriter(接收消息类型.获取活动信息).Int(id).Str(SocietyTables.Str(r, 2)).Str(SocietyTables.Str(r, 14)).Byte((byte)a.I(2))
                .Int(SocietyTables.Int(r, 7)).Byte((byte)(mChara.Level >= SocietyTables.Int(r, 7) && ActivityOpen(a) ? 1 : 0))
                .Byte((byte)mChara.TimesToday(id)).Byte((byte)SocietyTables.Int(r, 8))
                .Str(a.S(7)).Str(SocietyTables.Str(r, 13)).Byte((byte)func));    // 奖励物品, 图片, 绑定功能
        }

        /// <summary>
        /// S2C_UpdateOnlineGift：下一个在线礼包的物品ID（领完为-1）和还要等的毫秒数；restart时从现在起计时
        /// </summary>
        void OnlineGift(bool restart)
        {
            Character ch = mChara;
            bool more = ch.在线礼包序号 < Server.在线礼包.Length;
            if (restart && more)
                ch.在线礼包时间 = DateTime.UtcNow.AddSeconds(Server.在线礼包[ch.在线礼包序号][0]);
            Send(new PacketWriter(接收消息类型.更新在线礼包).Int(more ? Server.在线礼包[ch.在线礼包序号][1] : -1)
                .Int(more ? (int)Math.Max(0, (ch.在线礼包时间 - DateTime.UtcNow).TotalMilliseconds) : 0));
        }

        /// <summary>
        /// 已登录、表里有礼包、还没领的天数
        /// </summary>
        List<int> NotRewardedDays()
        {
            return SocietyTables.Rows("D2DLoginGift").Select(r => SocietyTables.Int(r, 1))
                .Where(d => d <= mChara.登录天数 && !mChara.已领登录奖励.Contains(d)).ToList();
        }

        /// <summary>
        /// 天天福利（连续登录天数与未领的天）与活跃度（开放的活跃度任务与已领的奖励）
        /// </summary>
        void SendDay2Day()
        {
            Character ch = mChara;
            if (ch.登录日期 != DateTime.Now.Date)
            {
                ch.登录天数 = ch.登录日期 == DateTime.Now.Date.AddDays(-1) ? ch.登录天数 + 1 : 1;
                ch.登录日期 = DateTime.Now.Date;
            }
            List<int> days = NotRewardedDays();
            PacketWriter w = new PacketWriter(接收消息类型.连续登陆信息).Int(ch.登录天数).Int(days.Count);
            days.ForEach(d => w.Int(d));
            Send(w);
            SendVitality();
        }

        /// <summary>
        /// 开放的活跃度任务，各自的事件 {事件类型, 参数, 次数}（只计次数的事件写作 事件类型:次数，参数为0）
        /// </summary>
        Dictionary<Table, int[]> VitalityTasks()
        {
            return SocietyTables.Rows("Vitality").FindAll(r => SocietyTables.Int(r, 2) <= mChara.Level).ToDictionary(r => r, r =>
            {
                int[] ev = r.Get(5).Table.Get(1).String.Split(':').Select(int.Parse).ToArray();
                return new[] { ev[0], ev.Length > 2 ? ev[1] : 0, ev[ev.Length - 1] };
            });
        }

        void SendVitality()
        {
            Character ch = mChara;
            var tasks = VitalityTasks();
            PacketWriter w = new PacketWriter(接收消息类型.更新活跃度).Int(ch.活跃度).Byte((byte)tasks.Count);
            foreach (var t in tasks)
            {
                int id = SocietyTables.Int(t.Key, 1), times;
                ch.活跃度次数.TryGetValue(id, out times);
                w.Int(id).Byte((byte)(times >= t.Value[2] ? 1 : 0)).Byte(1).Int(t.Value[0]).Int(times).Int(t.Value[2]);
            }
            w.Byte((byte)ch.已领活跃度奖励.Count);
            ch.已领活跃度奖励.ForEach(v => w.Int(v));
            Send(w);
        }

        /// <summary>
        /// 事件推进活跃度任务的次数，做完时加上它的活跃度
        /// </summary>
        void VitalityEvent(事件类型 type, int param)
        {
            Character ch = mChara;
            bool changed = false;
            foreach (var t in VitalityTasks().Where(t => t.Value[0] == (int)type && t.Value[1] == param))
            {
                int id = SocietyTables.Int(t.Key, 1), times;
                ch.活跃度次数.TryGetValue(id, out times);
                if (times >= t.Value[2])
                    continue;
                ch.活跃度次数[id] = ++times;
                if (times == t.Value[2])
                    ch.活跃度 += SocietyTables.Int(t.Key, 6);
                changed = true;
            }
            if (changed)
                SendVitality();
        }
    }
}
