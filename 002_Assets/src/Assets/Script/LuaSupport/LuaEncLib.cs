/*
 * Where the shipped game opened its support for hidden (encoded) Lua scripts in the state. The
 * scripts and data here are plain, so it stays in its plainest form: it opens nothing and holds
 * no decoder.
 */
using UniLua;

namespace Assets.Script.LuaSupport
{
    public static class LuaEncLib
    {
        public static void OpenLib(ILuaState lua)
        {
        }
    }
}
