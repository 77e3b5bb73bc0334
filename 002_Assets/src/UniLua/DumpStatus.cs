/*
 * Reports whether a dump step succeeded; the LuaWriter delegate returns it.
 */
namespace UniLua
{
    public enum DumpStatus
    {
        OK, ERROR
    }
}
