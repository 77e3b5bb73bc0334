/*
 * Fixes the interpreter's numeric ceilings: the largest integer, upvalues per closure (255),
 * nested C calls (200) and stack slots per Lua function (250).
 */
namespace UniLua
{
    /// <summary>
    /// MAX_INT is 2147483645, two below int.MaxValue (2147483647).
    /// </summary>
    public static class LuaLimits
    {
        //
        // Maximum value for integer type
        //
        public const int MAX_INT = 2147483645;    // UniLua limitation

        //
        // Maximum number of upvalues in a closure (both C and Lua). (Value
        // must fit in a VM register.)
        //
        public const int MAXUPVAL = 255;

        //
        // Maximum number of nested C calls before generating a 'C stack overflow' error.
        //
        public const int LUAI_MAXCCALLS = 200;

        //
        // Maximum stack for a Lua function
        //
        public const int MAXSTACK = 250;    // this should be less than Lua 5.2 MAXSTACK
    }
}
