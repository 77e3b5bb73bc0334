/*
 * Walks nodes one at a time; callers check HasMoreNodes before each NextNode call.
 */
namespace Winista.Text.HtmlParser.Util
{
    public interface INodeIterator
    {
        bool HasMoreNodes ();
        INode NextNode ();
    }
}
