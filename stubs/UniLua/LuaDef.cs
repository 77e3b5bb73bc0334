// Stands in for UniLua's LuaDef, ThreadStatus and LuaDebug: the constants and status codes of the Lua API.
namespace UniLua
{
    public static class LuaDef
    {
        public const int LUA_MULTRET = -1;
        public const int LUAI_MAXSTACK = 1000000;
        public const int LUA_REGISTRYINDEX = -LUAI_MAXSTACK - 1000;
    }

    public enum ThreadStatus
    {
        LUA_RESUME_ERROR = -1,
        LUA_OK = 0,
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRGCMM = 5,
        LUA_ERRERR = 6,
        LUA_ERRFILE = 7,
    }

    /// <summary>
    /// 调试钩子的活动记录(钩子委托的参数)
    /// </summary>
    public class LuaDebug
    {
        public string Name;
        public string Source;
        public int CurrentLine;
    }
}
