// Stands in for UniLua's LuaAPI: makes a new Lua state, run by MoonSharp.
namespace UniLua
{
    public static class LuaAPI
    {
        public static ILuaState NewState()
        {
            return new LuaState();
        }
    }
}
