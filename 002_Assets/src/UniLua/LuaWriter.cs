/*
 * Receives dumped bytes as a start offset and length within an array, and returns a DumpStatus.
 */
namespace UniLua
{
    public delegate DumpStatus LuaWriter(byte[] bytes, int start, int length);
}
