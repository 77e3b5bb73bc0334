namespace Winista.Text.HtmlParser.Util
{
    /**
    * Simple interface for iterating over a sequence of nodes.
    */
    public interface ISimpleNodeIterator : INodeIterator
    {
        /**
        * Check if there are more nodes in this iterator.
        * @return True if there are more nodes.
        */
        new bool HasMoreNodes ();

        /**
        * Get the next node in the sequence.
        * @return The next node in the sequence.
        * @exception NoSuchElementException If there are no more nodes in the sequence.
        */
        new INode NextNode ();
    }
}
