// Stands in for the game's server: its data read from the game's own tables (StreamingAssets/GameLogic/Tables), and the state that the answers in a scene keep.
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace GameServer
{
    /// <summary>
    /// 游戏的Lua数据表，一行一个Table（列从1起）
    /// </summary>
    public static class 数据表
    {
        /// <summary>为空时从程序目录向上找 StreamingAssets/GameLogic/Tables</summary>
        public static string 目录;
        static readonly Dictionary<string, List<Table>> mTables = new Dictionary<string, List<Table>>();

        public static List<Table> Rows(string name)
        {
            List<Table> rows;
            if (!mTables.TryGetValue(name, out rows))
            {
                Script lua = new Script();
                lua.DoString(File.ReadAllText(Path.Combine(目录 ?? Find(), name + ".lua")));
                rows = new List<Table>();
                Table t = lua.Globals.Get("__" + name + "Table").Table;
                for (int i = 1; i <= t.Length; i++)
                    rows.Add(t.Get(i).Table);
                mTables[name] = rows;
            }
            return rows;
        }

        public static Table Row(string name, int id)
        {
            return Rows(name).Find(r => r.I(1) == id);
        }

        static string Find()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); null != d; d = d.Parent)
            {
                string dir = Path.Combine(d.FullName, "StreamingAssets", "GameLogic", "Tables");
                if (Directory.Exists(dir))
                    return 目录 = dir;
            }
            throw new DirectoryNotFoundException("StreamingAssets/GameLogic/Tables");
        }

        public static int I(this Table t, int col) { return (int)t.Get(col).Number; }
        public static string S(this Table t, int col) { return t.Get(col).String; }
        public static Table T(this Table t, int col) { return t.Get(col).Table; }
        public static int Count(this Table t) { return t.Length; }
    }

    public class 物品
    {
        public int ID, Count, Strong, Slots;
        public readonly SortedDictionary<byte, int> Inlays = new SortedDictionary<byte, int>();   // 孔位 -> 宝石ID
        public Table Row { get { return 数据表.Row("Item", ID); } }
        public bool IsEquip { get { return 0 == Row.I(4); } }
    }

    public class Monster
    {
        public string ActorID, Name;
        public int EnemyID, Level, HP, MaxHP, DropRule;
        public double X, Y, Speed;
    }

    public partial class Character
    {
        public int BagSize = 60;
        public readonly SortedDictionary<short, 物品> Bag = new SortedDictionary<short, 物品>();
        public readonly SortedDictionary<byte, 物品> Equips = new SortedDictionary<byte, 物品>();   // 按装备类型
        public readonly Dictionary<int, int> SkillLv = new Dictionary<int, int>();
        public readonly Dictionary<int, int[]> TaskTimes = new Dictionary<int, int[]>();           // 进行中任务每个条件已完成的次数
        public readonly List<int> DoneTasks = new List<int>();
    }

    public partial class Server
    {
        /// <summary>刷怪：场景ID -> (怪物ID, x, y, 掉落规则)</summary>
        public static readonly Dictionary<int, int[][]> 场景刷怪 = new Dictionary<int, int[][]>
        {
            { 101, new[] { new[] { 1, 600, 600, 1 }, new[] { 1, 800, 600, 1 }, new[] { 1, 1000, 600, 1 }, new[] { 2, 1200, 600, 1 } } },
        };

        public readonly List<Session> Online = new List<Session>();               // 已进入场景的连接
        public readonly Dictionary<int, List<Monster>> Monsters = new Dictionary<int, List<Monster>>();
        public readonly Random Rand = new Random();
    }
}
