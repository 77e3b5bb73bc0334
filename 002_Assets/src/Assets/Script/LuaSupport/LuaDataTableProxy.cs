/*
 * Holds one reader for every Lua data table. Begining registers them (each reader class names its
 * table in its TableType constant), opens the data-table Lua state and starts the loader, which
 * reads each table over the following frames and then sets Loaded. Inst[type] gives the reader of
 * a table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Script.LuaSupport.LuaDataTable;
using Assets.Script.LuaSupport.LuaGameLogic;
using UnityEngine;

namespace Assets.Script.LuaSupport
{
    public class LuaDataTableProxy
    {
        internal static Dictionary<LuaTableType, ILuaTableReader> mDataReader = new Dictionary<LuaTableType, ILuaTableReader>();
        internal static LuaDataTableLoader Loader = null;
        public static bool Loaded = false;

        private static readonly LuaDataTableProxy mInst = new LuaDataTableProxy();

        public static LuaDataTableProxy Inst { get { return mInst; } }

        public ILuaTableReader this[LuaTableType type]
        {
            get
            {
                ILuaTableReader r;
                return mDataReader.TryGetValue(type, out r) ? r : null;
            }
        }

        public static void Begining()
        {
            if (Loaded || Loader != null)
            {
                return;
            }

            // 每个读取器以常量TableType声明它读的表, 按LuaTableType的顺序登记
            var readers = new Dictionary<LuaTableType, ILuaTableReader>();
            foreach (var t in typeof(LuaDataTableProxy).Assembly.GetTypes())
            {
                var f = t.GetField("TableType", BindingFlags.Public | BindingFlags.Static);
                if (f != null && !t.IsAbstract && typeof(ILuaTableReader).IsAssignableFrom(t))
                {
                    readers[(LuaTableType)f.GetValue(null)] = (ILuaTableReader)Activator.CreateInstance(t);
                }
            }
            mDataReader.Clear();
            foreach (LuaTableType type in Enum.GetValues(typeof(LuaTableType)))
            {
                if (readers.ContainsKey(type))
                {
                    mDataReader.Add(type, readers[type]);
                }
            }

            // 数据表的全局变量由数据表脚本入口(main.lua)定义
            LuaGameLogicMain.Begining();

            var go = new GameObject("LuaDataTableLoader");
            UnityEngine.Object.DontDestroyOnLoad(go);
            Loader = go.AddComponent<LuaDataTableLoader>();
        }
    }
}
