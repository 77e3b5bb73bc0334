/*
 * Supplies input bytes as ints, either reading one or looking at the next.
 */
namespace UniLua
{
    public interface ILoadInfo
    {
        int ReadByte();
        int PeekByte();
    }
}
