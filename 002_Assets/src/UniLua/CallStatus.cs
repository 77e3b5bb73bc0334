/*
 * Defines bit flags for a call's state, each a separate power of two, so several can be combined
 * with bitwise OR and tested with AND.
 */
namespace UniLua
{
    // bit values for CallInfo.CallStatus
    //
    public enum CallStatus
    {
        CIST_NONE = 0,
        CIST_LUA = 1 << 0,   /* call is running a Lua function */
        CIST_HOOKED = 1 << 1,   /* call is running a debug hook */
        CIST_REENTRY = 1 << 2,   /* call is running on same invocation of
                                     luaV_execute of previous call */
        CIST_YIELDED = 1 << 3,   /* call yielded */  
        CIST_YPCALL = 1 << 4,   /* call is a yieldable protected call */
        CIST_STAT = 1 << 5,   /* call has an error status (pcall) */
        /// <summary>
        /// CIST_TAIL is 64, the highest flag, so a tail-called Lua function carries CIST_LUA |
        /// CIST_TAIL = 65, and CIST_NONE at 0 means no flag is set.
        /// </summary>
        CIST_TAIL = 1 << 6,   /* call was tail called */
    }
}
