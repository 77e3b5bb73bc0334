/*
 * Selects the comparison: equality, less-than or less-or-equal, numbered 0 to 2.
 */
namespace UniLua
{
    // basic comparisons (EQ is special)
    //
    public enum LuaEq
    {
        LUA_OPEQ,
        LUA_OPLT,
        LUA_OPLE
    }
}
