/*
 * Tells closures written in Lua apart from closures backed by C# functions.
 */
namespace UniLua
{
    // internal closure types
    //
    public enum ClosureType
    {
        LUA,
        CSHARP,
    }
}
