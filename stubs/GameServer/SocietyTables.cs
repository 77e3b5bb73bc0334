// Stands in for the game's server: the game's data tables (StreamingAssets/GameLogic/Tables/*.lua) as the server reads them.
using System;
using System.Collections.Generic;
using System.IO;
using MoonSharp.Interpreter;

namespace GameServer
{
    /// <summary>
    /// 数据表：每行一个Lua表，按列号(从1起)取值
    /// </summary>
    public static class SocietyTables
    {
        static readonly Dictionary<string, List<Table>> mTables = new Dictionary<string, List<Table>>();

        /// <summary>
        /// 表所在目录：从程序目录向上找 StreamingAssets/GameLogic/Tables
        /// </summary>
        static string Dir
        {
            get
            {
                for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); null != d; d = d.Parent)
                {
                    string p = Path.Combine(d.FullName, "StreamingAssets/GameLogic/Tables");
                    if (Directory.Exists(p))
                        return p;
                }
                return "StreamingAssets/GameLogic/Tables";
            }
        }

        public static List<Table> Rows(string name)
        {
            lock (mTables)
            {
                List<Table> rows;
                if (!mTables.TryGetValue(name, out rows))
                {
                    Script s = new Script();
                    s.DoString(File.ReadAllText(Path.Combine(Dir, name + ".lua")));
                    rows = new List<Table>();
                    foreach (DynValue v in s.Globals.Get("__" + name + "Table").Table.Values)
                        rows.Add(v.Table);
                    mTables.Add(name, rows);
                }
                return rows;
            }
        }

        /// <summary>第一列等于key的行</summary>
        public static Table Row(string name, int key)
        {
            return Rows(name).Find(r => (int)r.Get(1).Number == key);
        }

        public static int Int(Table row, int col) { return (int)row.Get(col).Number; }

        public static string Str(Table row, int col) { return row.Get(col).String; }

        /// <summary>常量表的第一个值</summary>
        public static double Const(string name, int idx = 1)
        {
            return Rows("Const").Find(r => r.Get(1).String == name).Get(2).Table.Get(idx).Number;
        }
    }
}
