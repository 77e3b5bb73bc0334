/*
 * Exercises the Lua data tables and script calls. The first test reloads every table from a
 * temporary copy of the shipped GameLogic folder, with a row missing a column appended to
 * Notice.lua. It captures the console to check the two error lines it causes, then spot-checks
 * several tables. The other two tests check ParseAddItemScript on a g11 call, and CallMethod on a
 * temporary script, including the traceback returned when the Lua code raises an error.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.LuaSupport;
using Assets.Script.LuaSupport.LuaDataTable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class LuaTests
    {
        static string TempCopyOfStreamingAssets()
        {
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "StreamingAssets", "GameLogic"))) d = d.Parent;
            var src = Path.Combine(d.FullName, "StreamingAssets", "GameLogic");
            // A new GUID per run keeps copies from colliding; the returned folder stands in for
            // StreamingAssets.
            var dst = Path.Combine(Path.GetTempPath(), "LuaTests" + Guid.NewGuid().ToString("N"));
            foreach (var f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
            {
                // Cutting src plus its separator leaves the path relative to GameLogic.
                var to = Path.Combine(dst, "GameLogic", f.Substring(src.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            return dst;
        }

        [Fact]
        public void StartLoadsTheTablesAndReportsAMalformedRow()
        {
            // the shipped data, with one row of the notice table missing a column
            var dir = TempCopyOfStreamingAssets();
            // The appended row has two values where the table expects three columns.
            File.AppendAllText(Path.Combine(dir, "GameLogic", "Tables", "Notice.lua"), "\ntable.insert(__NoticeTable, {2, \"少一列\"})\n");
            var shipped = Application.streamingAssetsPath;
            Application.streamingAssetsPath = dir;
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try
            {
                // Runs OnDestroy through reflection on every table loaded before; the ?. steps
                // skip a missing proxy or table. Clearing Loader and Loaded then makes Begining
                // load from scratch.
                foreach (LuaTableType t in Enum.GetValues(typeof(LuaTableType)))      // as at the start, whichever test loaded them before
                    LuaDataTableProxy.Inst?[t]?.GetType().GetMethod("OnDestroy").Invoke(LuaDataTableProxy.Inst[t], null);
                Assets.Script.LuaSupport.LuaGameLogic.LuaGameLogicMain.Destroy();
                LuaDataTableProxy.Loader = null;
                LuaDataTableProxy.Loaded = false;
                LuaDataTableProxy.Begining();
                for (int i = 0; i < 100 && !LuaDataTableProxy.Loaded; i++) EngineLoop.RunFrame();
            }
            finally
            {
                Console.SetOut(console);
                Application.streamingAssetsPath = shipped;
                Directory.Delete(dir, true);
            }

            Assert.True(LuaDataTableProxy.Loaded);
            var errors = log.ToString().Split('\n').Where(l => l.StartsWith("[Error]")).ToArray();
            // The bad row is reported once, with its row number and its expected and found
            // columns, and the failed read once; row 1 of the table still loads.
            Assert.Equal(new[] { "[Error] NoticeLuaTable第2行: 应有3列, 实有2列" }, errors.Where(l => l.Contains("行:")));
            Assert.Equal(new[] { "[Error] 读取LUA数据表__NoticeTable失败" }, errors.Where(l => l.Contains("读取LUA数据表")));
            Assert.NotNull(NoticeLuaTable.Inst[1]);

            Assert.Equal("登陆游戏", SceneLuaTable.Inst[1].Name);
            Assert.Equal(100, SceneLuaTable.Inst["长安城"]);
            Assert.False(SceneLuaTable.Inst[100].IsUIPageScene);
            Assert.Equal(new[] { 2 }, SceneLuaTable.Inst[100].Musics);
            var item = ItemLuaTable.Inst[4001];
            Assert.Equal("金创药", item.Name);
            Assert.Equal(物品类型.恢复, item.ItemType);
            Assert.Equal(5f, item.CDSecs);
            Assert.Equal(24, ConstLuaTable.Inst.IntValue(ConstName.OEXP_MAX_HOUR));
            Assert.Equal(new[] { 2, 5, 10 }, ConstLuaTable.Inst.IntArrayValue(ConstName.RELIFE_COST_GOLD_NUM));

            // the proposed names of the first two classes draw the first suffix list (悟空, 仙) too
            var names = Enumerable.Range(0, 3000).Select(i => PlayerNameLuaTable.Inst.RandomName).ToList();
            Assert.Contains(names, n => (n.StartsWith("逍遥") || n.StartsWith("快乐")) && (n.EndsWith("悟空") || n.EndsWith("仙")));
            Assert.Contains(names, n => n.StartsWith("无敌") && (n.EndsWith("悟空") || n.EndsWith("仙")));
        }

        [Fact]
        public void AG11ScriptGivesEachItemWithItsCount()
        {
            int id = 0;
            short count = 0;
            var items = new System.Collections.Generic.List<Assets.Script.Tools.TwoData<int, short>>();
            // Only the trailing id and count pairs reach the list, here 3001 x 5 and 4001 x 6.
            Assert.True(ItemLuaTable.ParseAddItemScript("g11(1, 2, 2, 3001, 5, 4001, 6)", ref id, ref count, items));
            Assert.Equal(new[] { "3001x5", "4001x6" }, items.Select(i => i.First + "x" + i.Second));
        }

        class Script : LuaScriptDelegate
        {
            readonly string mFile;
            public Script(string file) { mFile = file; InitLuaLib(); }
            protected override string LUAEntryFileName { get { return mFile; } }
            protected override string[] MethodNameList() { return new[] { "join", "check" }; }
            public string Call(string name, params string[] ps) { return CallMethod(name, ps); }
        }

        [Fact]
        public void CallMethodGivesTheResultOrTheTraceback()
        {
            var file = Path.Combine(Path.GetTempPath(), "LuaTests" + Guid.NewGuid().ToString("N") + ".lua");
            File.WriteAllText(file, "local function check(a)\n  if a ~= 'ok' then error('坏参数 ' .. a) end\n  return a\nend\n" +
                                    "return { join = function(a, b) return a .. '+' .. b end, check = check }\n");
            var s = new Script(file);
            // The script is read while the constructor runs, so the calls below work after the
            // file is gone.
            File.Delete(file);

            Assert.Equal("1+2", s.Call("join", "1", "2"));
            Assert.Equal("ok", s.Call("check", "ok"));
            var tb = s.Call("check", "x");
            Assert.Contains("坏参数 x", tb);
            Assert.Contains("stack traceback:", tb);
            Assert.Contains(":2: in function 'check", tb);
        }
    }
}
