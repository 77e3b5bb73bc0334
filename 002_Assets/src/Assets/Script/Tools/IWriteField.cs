/*
 * Declares a contract for objects that write themselves into a given stream.
 */
namespace Assets.Script.Tools
{
    public interface IWriteField
    {
        void Write(System.IO.Stream s);
    }
}
