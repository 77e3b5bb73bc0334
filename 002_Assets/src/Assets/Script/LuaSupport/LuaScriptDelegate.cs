/*
 * Wraps one Lua state that every subclass shares. InitLuaLib creates the state on first use, runs
 * the subclass's entry script, which must return a table, and stores registry references to the
 * named functions in that table. CallMethod looks up a stored reference by name or by a type's
 * full name, pushes string arguments, calls the function under a traceback handler and returns its
 * one result as a string.
 */
using System;
using System.Collections.Generic;
using UniLua;
using UnityEngine;

namespace Assets.Script.LuaSupport
{
    public class LuaScriptDelegate
    {
        internal static ILuaState mLuaState = null;                                     //LUA脚本
        private Dictionary<string, int> mLuaFunctionRefs = new Dictionary<string, int>();//方法引用列表

        protected virtual string LUAEntryFileName { get { return null; } }

        protected virtual string[] MethodNameList()
        {
            return null;
        }

        #region 辅助方法

        protected void InitLuaLib()
        {
            // Later subclasses reuse the existing state, so their entry scripts run in the same
            // Lua globals.
            if (mLuaState == null)
            {
                mLuaState = LuaAPI.NewState();
                mLuaState.L_OpenLibs();
                LuaEncLib.OpenLib(mLuaState);
            }

            var luaFilePath = LUAEntryFileName;
            if (luaFilePath != null && luaFilePath.Length > 0)
            {
                var status = mLuaState.L_DoFile(luaFilePath);
                if (status != ThreadStatus.LUA_OK)
                {
                    // A failed load or run throws with the Lua error message taken from the top of
                    // the stack.
                    throw new Exception(mLuaState.ToString(-1));
                }
                if (!mLuaState.IsTable(-1))
                {
                    throw new Exception("entry main's return value is not a table");
                }

                // The returned table stays at stack index -1 while each name is stored, and it is
                // popped only after the loop.
                string[] funcList = MethodNameList();
                if (funcList != null)
                {
                    for (int i = 0; i < funcList.Length; ++i)
                    {
                        string func = funcList[i];
                        if (mLuaFunctionRefs.ContainsKey(func))
                        {
                            mLuaFunctionRefs.Remove(func);
                        }
                        int r = StoreMethod(func);
                        mLuaFunctionRefs.Add(func, r);
                    }
                }

                mLuaState.Pop(1);
            }
        }

        private int StoreMethod(string name)
        {
            mLuaState.GetField(-1, name);
            if (!mLuaState.IsFunction(-1))
            {
                throw new Exception(string.Format("method {0} not found!", name));
            }
            // L_Ref pops the function and returns its registry slot, which leaves the table back
            // at -1 for the next name.
            return mLuaState.L_Ref(LuaDef.LUA_REGISTRYINDEX);
        }

        #endregion 辅助方法

        #region 内部方法

        protected string CallMethod<T>(string[] plist)
        {
            // The key is T's full type name, for example Foo.Bar for class Bar in namespace Foo.
            var typeStr = typeof(T).ToString();
            if (!mLuaFunctionRefs.ContainsKey(typeStr))
            {
                return string.Empty;
            }

            return CallMethod(mLuaFunctionRefs[typeStr], plist);
        }

        protected string CallMethod(string key, string[] plist)
        {
            if (!mLuaFunctionRefs.ContainsKey(key))
            {
                return string.Empty;
            }

            return CallMethod(mLuaFunctionRefs[key], plist);
        }

        private string CallMethod(int funcRef, string[] plist)
        {
            // With an empty stack, the function lands at 1 and baseop is 1. The handler pushed
            // next is inserted at 1, which moves the function to 2, so the handler sits below the
            // function and its arguments, as PCall's handler index requires.
            mLuaState.RawGetI(LuaDef.LUA_REGISTRYINDEX, funcRef);

            //记录当前算子和栈位置
            int baseop = mLuaState.GetTop();
            //push error misc function
            mLuaState.PushCSharpFunction(Traceback);
            //insert errorfunc to logic func bottom
            mLuaState.Insert(baseop);

            int pcount = 0;
            if (plist != null)
            {
                for (int i = 0; i < plist.Length; ++i)
                {
                    //the push param for func
                    var str = plist[i];
                    mLuaState.PushString(str);
                    ++pcount;
                }
            }

            // One result is requested; on error, the handler's traceback message takes its place
            // and is both logged and returned.
            var err = mLuaState.PCall(pcount, 1, baseop);
            if (err != ThreadStatus.LUA_OK)
            {
                Debug.LogError(mLuaState.ToString(-1));
            }
            // Removing the handler shifts the result down, so it is at the top when read as a
            // string.
            mLuaState.Remove(baseop);

            //return the top string
            int rop = mLuaState.GetTop();
            var result = mLuaState.ToString(rop);
            mLuaState.Pop(1);
            return result;
        }

        #endregion 内部方法

        private static int Traceback(ILuaState lua)
        {
            // A string or number message gets a traceback appended; a non-nil value without a
            // __tostring metamethod is replaced by a fixed text.
            string msg = lua.ToString(1);
            if (msg != null)
            {
                lua.L_Traceback(lua, msg, 1);
            }
            else if (!lua.IsNoneOrNil(1) && !lua.L_CallMeta(1, "__tostring"))
            {
                lua.PushString("(no error message)");
            }
            return 1;
        }
    }
}
