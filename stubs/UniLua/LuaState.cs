// Stands in for UniLua's Lua state: a value stack with the Lua C-API calls the game makes, the Lua work done by MoonSharp.
using System.Collections.Generic;
using System.IO;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Debugging;
using MoonSharp.Interpreter.Loaders;

namespace UniLua
{
    internal class LuaState : ILuaState
    {
        private readonly Script mScript = new Script(CoreModules.None);
        private readonly Table mRegistry;
        private readonly List<DynValue> mStack = new List<DynValue>();
        private int mBase;                          // 当前C#函数栈帧的起点
        private IList<WatchItem> mErrorStack;       // 出错时的调用栈, 供L_Traceback使用

        public LuaState()
        {
            mRegistry = new Table(mScript);
            mScript.Options.ScriptLoader = new StreamingAssetsLoader();
            mScript.Options.DebugPrint = s => UnityEngine.Debug.Log(s);
        }

        // Lua文件从StreamingAssets读取, require的模块名按'.'分目录
        private class StreamingAssetsLoader : ScriptLoaderBase
        {
            public StreamingAssetsLoader() { ModulePaths = new[] { "?.lua", "?" }; IgnoreLuaPathGlobal = true; }

            private static string FullPath(string file) { return Path.Combine(UnityEngine.Application.streamingAssetsPath, file); }

            public override object LoadFile(string file, Table globalContext) { return File.ReadAllText(FullPath(file), Encoding.UTF8); }

            public override bool ScriptFileExists(string name) { return File.Exists(FullPath(name)); }
        }

        #region 栈

        private int AbsIndex(int index)
        {
            return index > 0 ? mBase + index - 1 : mStack.Count + index;
        }

        private DynValue Get(int index)
        {
            if (index == LuaDef.LUA_REGISTRYINDEX)
                return DynValue.NewTable(mRegistry);
            int i = AbsIndex(index);
            return i >= mBase && i < mStack.Count ? mStack[i] : null;
        }

        private void Push(DynValue v) { mStack.Add(v ?? DynValue.Nil); }

        private void PushResults(DynValue r, int numResults)
        {
            var list = r.Type == DataType.Tuple ? r.Tuple : r.Type == DataType.Void ? new DynValue[0] : new[] { r };
            int n = numResults == LuaDef.LUA_MULTRET ? list.Length : numResults;
            for (int i = 0; i < n; ++i)
                Push(i < list.Length ? list[i] : DynValue.Nil);
        }

        public int GetTop() { return mStack.Count - mBase; }

        public void Pop(int n) { mStack.RemoveRange(mStack.Count - n, n); }

        public void Insert(int index)
        {
            int i = AbsIndex(index);
            var v = mStack[mStack.Count - 1];
            mStack.RemoveAt(mStack.Count - 1);
            mStack.Insert(i, v);
        }

        public void Remove(int index) { mStack.RemoveAt(AbsIndex(index)); }

        public bool IsTable(int index) { var v = Get(index); return v != null && v.Type == DataType.Table; }

        public bool IsFunction(int index)
        {
            var v = Get(index);
            return v != null && (v.Type == DataType.Function || v.Type == DataType.ClrFunction);
        }

        public bool IsNoneOrNil(int index) { var v = Get(index); return v == null || v.IsNil(); }

        public object ToObject(int index)
        {
            var v = Get(index);
            if (v == null || v.IsNil()) return null;
            switch (v.Type)
            {
                case DataType.Table: return new LuaTable(v.Table);
                case DataType.Number: return v.Number;
                case DataType.String: return v.String;
                case DataType.Boolean: return v.Boolean;
                default: return v;
            }
        }

        /// <summary>
        /// The slot keeps its number here; Lua's lua_tostring also replaces a number on the stack
        /// with its string form.
        /// </summary>
        public string ToString(int index)
        {
            var v = Get(index);
            if (v == null) return null;
            if (v.Type == DataType.String) return v.String;
            if (v.Type == DataType.Number) return v.CastToString();
            return null;
        }

        public void PushString(string s) { Push(s == null ? DynValue.Nil : DynValue.NewString(s)); }

        public void PushCSharpFunction(CSharpFunctionDelegate f)
        {
            Push(DynValue.NewCallback((ctx, args) => CallCSharp(f, args.GetArray(0)), f.Method.Name));
        }

        // C#函数在自己的栈帧里运行: 参数从1起, 返回值是栈顶的n个
        private DynValue CallCSharp(CSharpFunctionDelegate f, DynValue[] args)
        {
            int oldBase = mBase;
            mBase = mStack.Count;
            try
            {
                mStack.AddRange(args);
                int n = f(this);
                var rets = mStack.GetRange(mStack.Count - n, n).ToArray();
                return n == 1 ? rets[0] : DynValue.NewTuple(rets);
            }
            finally
            {
                mStack.RemoveRange(mBase, mStack.Count - mBase);
                mBase = oldBase;
            }
        }

        #endregion 栈

        #region 表

        public void GetGlobal(string name) { Push(mScript.Globals.Get(name)); }

        public void GetField(int index, string key)
        {
            var t = Get(index);
            Push(t != null && t.Type == DataType.Table ? t.Table.Get(key) : DynValue.Nil);
        }

        public void RawGetI(int index, int n)
        {
            var t = Get(index);
            Push(t != null && t.Type == DataType.Table ? t.Table.RawGet(n) : DynValue.Nil);
        }

        /// <summary>
        /// Takes the lowest integer key not in use in the table, rather than keeping a free list as
        /// luaL_ref does.
        /// </summary>
        public int L_Ref(int t)
        {
            var v = mStack[mStack.Count - 1];
            Pop(1);
            if (v.IsNil()) return LuaConstants.LUA_REFNIL;
            var table = Get(t).Table;
            int r = 1;
            while (table.RawGet(r) != null) ++r;     // RawGet gives null for an absent key
            table.Set(r, v);
            return r;
        }

        #endregion 表

        #region 调用

        public void L_OpenLibs()
        {
            mScript.Globals.RegisterCoreModules(CoreModules.Preset_Complete);
        }

        public ThreadStatus L_DoFile(string filename)
        {
            int top = mStack.Count;
            try
            {
                PushResults(mScript.DoFile(filename), LuaDef.LUA_MULTRET);
                return ThreadStatus.LUA_OK;
            }
            catch (SyntaxErrorException e)
            {
                return Fail(top, e.DecoratedMessage ?? e.Message, ThreadStatus.LUA_ERRSYNTAX);
            }
            catch (InterpreterException e)
            {
                return Fail(top, e.DecoratedMessage ?? e.Message, ThreadStatus.LUA_ERRRUN);
            }
            catch (IOException e)
            {
                return Fail(top, "cannot open " + filename + ": " + e.Message, ThreadStatus.LUA_ERRFILE);
            }
        }

        private ThreadStatus Fail(int top, string msg, ThreadStatus status)
        {
            mStack.RemoveRange(top, mStack.Count - top);
            PushString(msg);
            return status;
        }

        /// <summary>
        /// The error handler runs here after MoonSharp has unwound the failed call, not at the
        /// point of the error as in Lua, so the frames of the failure are held in mErrorStack for
        /// L_Traceback while the handler runs.
        /// </summary>
        public ThreadStatus PCall(int numArgs, int numResults, int errFunc)
        {
            var handler = errFunc != 0 ? Get(errFunc) : null;
            int funcAt = mStack.Count - numArgs - 1;
            int oldBase = mBase;
            var func = mStack[funcAt];
            var args = mStack.GetRange(funcAt + 1, numArgs).ToArray();
            mStack.RemoveRange(funcAt, numArgs + 1);
            try
            {
                PushResults(mScript.Call(func, args), numResults);
                return ThreadStatus.LUA_OK;
            }
            catch (InterpreterException e)
            {
                mStack.RemoveRange(funcAt, mStack.Count - funcAt);
                mBase = oldBase;
                var status = e is SyntaxErrorException ? ThreadStatus.LUA_ERRSYNTAX : ThreadStatus.LUA_ERRRUN;
                var msg = DynValue.NewString(e.DecoratedMessage ?? e.Message);
                if (handler != null)
                {
                    mErrorStack = e.CallStack;
                    try { msg = First(mScript.Call(handler, msg)); }
                    catch (InterpreterException) { status = ThreadStatus.LUA_ERRERR; }
                    mErrorStack = null;
                }
                Push(msg);
                return status;
            }
        }

        private static DynValue First(DynValue r)
        {
            if (r.Type == DataType.Tuple) return r.Tuple.Length > 0 ? r.Tuple[0] : DynValue.Nil;
            return r.Type == DataType.Void ? DynValue.Nil : r;
        }

        /// <summary>
        /// Lists only the frames that PCall saved for the failing call, so outside an error handler
        /// only the header appears; level is ignored, whereas luaL_traceback walks the live stack
        /// of otherLua from that level.
        /// </summary>
        public void L_Traceback(ILuaState otherLua, string msg, int level)
        {
            var sb = new StringBuilder();
            if (msg != null) sb.Append(msg).Append('\n');
            sb.Append("stack traceback:");
            var stack = ((LuaState)otherLua).mErrorStack;
            if (stack != null)
            {
                // MoonSharp gives each frame's place with the name of the function it was calling
                for (int i = 0; i < stack.Count; ++i)
                {
                    var where = stack[i].Location;
                    if (where == null || where.IsClrLocation) continue;
                    var name = i + 1 < stack.Count ? stack[i + 1].Name : null;
                    sb.Append("\n\t").Append(where.FormatLocation(mScript, true)).Append(": in ").Append(name != null ? "function '" + name + "'" : "main chunk");
                }
            }
            PushString(sb.ToString());
        }

        /// <summary>
        /// Only a table's metatable is consulted; luaL_callmeta also handles userdata and any other
        /// value that has a metatable.
        /// </summary>
        public bool L_CallMeta(int obj, string name)
        {
            var v = Get(obj);
            var mt = v != null && v.Type == DataType.Table ? v.Table.MetaTable : null;
            if (mt == null || mt.Get(name).IsNil()) return false;
            Push(First(mScript.Call(mt.Get(name), v)));
            return true;
        }

        #endregion 调用
    }
}
