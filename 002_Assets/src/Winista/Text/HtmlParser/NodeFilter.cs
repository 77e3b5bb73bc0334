namespace Winista.Text.HtmlParser
{
    /// <summary>
    /// A filter interface.
    /// Selects nodes based on node type.
    /// </summary>
    public interface NodeFilter
    {
        /// <summary>
        /// Predicate to determine if the <code>node</code> is acceptable as defined by this filter.
        /// </summary>
        /// <param name="node">The node to test.</param>
        /// <returns>True for acceptance, false otherwise.</returns>
        bool Accept (INode node);
    }
}
