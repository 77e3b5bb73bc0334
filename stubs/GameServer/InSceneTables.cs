// Stands in for the game's server: the state that the answers in a scene keep (bag, equipment, skills, tasks, monsters) and the columns of the data tables they read.
using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;

namespace GameServer
{
    /// <summary>
    /// 按列号(从1起)取数据表一行的值
    /// </summary>
    public static class 列
    {
        public static int I(this Table t, int col) { return SocietyTables.Int(t, col); }
        public static string S(this Table t, int col) { return SocietyTables.Str(t, col); }
        public static Table T(this Table t, int col) { return t.Get(col).Table; }
        public static int Count(this Table t) { return t.Length; }
    }

    public class 物品
    {
        public int ID, Count, Strong, Slots;
        public readonly SortedDictionary<byte, int> Inlays = new SortedDictionary<byte, int>();   // 孔位 -> 宝石ID
        public Table Row { get { return SocietyTables.Row("Item", ID); } }
        public bool IsEquip { get { return 0 == Row.I(4); } }
    }

    public class Monster
    {
        public string ActorID, Name;
        public int EnemyID, Level, HP, MaxHP, DropRule;
        public long 总伤害;
        public double X, Y, Speed;
    }

    public partial class Character
    {
        public int BagSize = 60;
        public bool 托管;
        public readonly Dictionary<int, DateTime> ItemCD = new Dictionary<int, DateTime>(), SkillCD = new Dictionary<int, DateTime>();   // ID -> 冷却结束
        public readonly SortedDictionary<short, 物品> Bag = new SortedDictionary<short, 物品>();
        public readonly SortedDictionary<byte, 物品> Equips = new SortedDictionary<byte, 物品>();   // 按装备类型
        public readonly Dictionary<int, int> SkillLv = new Dictionary<int, int>();
        public readonly Dictionary<int, int[]> TaskTimes = new Dictionary<int, int[]>();           // 进行中任务每个条件已完成的次数
        public readonly List<int> DoneTasks = new List<int>();
        public readonly List<int[]> 赌博商品 = new List<int[]>();      // {序号, 装备部位, 价格}
        public bool 赌博商品已生成;
        public int 赌博次数;
        public object 副本实例;         // 所在场景的副本实例：单人副本是自己，房间开始的副本是队伍，比赛（切磋、打擂、竞技场）是比赛，此外为null
    }

    public partial class Server
    {
        /// <summary>刷怪：场景ID -> (怪物ID, x, y, 掉落规则)</summary>
        public static readonly Dictionary<int, int[][]> 场景刷怪 = new Dictionary<int, int[][]>
        {
            { 101, new[] { new[] { 1, 600, 600, 1 }, new[] { 1, 800, 600, 1 }, new[] { 1, 1000, 600, 1 }, new[] { 2, 1200, 600, 1 } } },
            { 102, new[] { new[] { 1, 550, 600, 1 }, new[] { 1, 580, 600, 1 } } },       // 副本场景
            { 103, new[] { new[] { 2, 550, 600, 1 } } },
            { 104, new[] { new[] { 1, 550, 600, 1 }, new[] { 2, 580, 600, 1 } } },
            { 105, new[] { new[] { 1, 550, 600, 0 }, new[] { 1, 580, 600, 0 } } },       // 无尽挑战，每波
            { 106, new[] { new[] { 1, 550, 600, 0 }, new[] { 1, 580, 600, 0 } } },       // 天降财神
        };

        public readonly Dictionary<Tuple<int, object>, List<Monster>> Monsters = new Dictionary<Tuple<int, object>, List<Monster>>();   // (场景ID, 副本实例) -> 怪物
        public readonly Random Rand = new Random();
    }
}
