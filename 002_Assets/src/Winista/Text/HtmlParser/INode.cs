/*
 * Defines the contract every parsed HTML node meets: its character span within a page, its text in
 * plain and HTML forms, its place in the tree through parent, children and siblings, and hooks for
 * filtering and visitors. The node factory builds nodes from a page range, and the remark and text
 * contracts extend this one.
 */
using System;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser
{
    /// <summary>
    /// Extends ICloneable, so every node type must also provide Clone.
    /// </summary>
    public interface INode : System.ICloneable
    {
        /// <summary>
        /// Starting offset of this node in the line.
        /// </summary>
        /// <returns>The starting offset.</returns>
        /// <remarks>Used by visitors to reconstruct the line.</remarks>
        int StartPosition
        {
            // Has a setter, like EndPosition, so a node's span can be adjusted after the node is
            // built.
            get;
            set;
        }

        /// <summary>
        /// Ending offset of this node in the line.
        /// </summary>
        /// <returns>The ending offset.</returns>
        /// <remarks>Used by visitors to reconstruct the line.</remarks>
        int EndPosition
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the complete line that is being parsed by this node.
        /// </summary>
        /// <returns>A reference to the complete line that is being parsed by this node.</returns>
        Page Page
        {
            // StartPosition and EndPosition are offsets into what this returns, so all three must
            // stay consistent.
            get;
            set;
        }

        /**
        * Returns the node's text contents.
        * For a string node, this returns the string,
        * while a tag returns the entire tag (&lt;...&gt;)
        * and a remark will return the text inside &lt;!--...--&gt;.
        * @return The text of the node.
        */
        String ToPlainTextString();

        /**
        * Returns the node's HTML text contents.
        * For a string node, this returns the string,
        * with &lt;, &gt;, &amp;, &quot; and &amp;nbsp; converted to &amp;lt;,
        * &amp;gt;, &amp;amp;, &amp;quot; and &amp;#160; sequences.
        * A tag returns the complete tag (&lt;...&gt;) as-is,
        * and a remark will return &lt;!--...--&gt;.
        * @return The text of the node with HTML all tags.
        */
        String ToHtml();

        /// <summary>
        /// Any class already meets this through object.ToString, so declaring it here asks for no
        /// extra implementation.
        /// </summary>
        String ToString();

        /**
        * Collect nodes satisfying the filter into the given node list.
        * @param list The list to collect nodes into.
        * @param filter The filter that selects nodes.
        */
        void CollectInto(NodeList list, NodeFilter filter);



        /**
         * Returns the direct parent node of this node in Parsing Hierarchy.
         * @return The parent node or <code>null</code> if this node has
         * no enclosing parent node.
         */
        INode Parent
        {
            // Null marks a node that has no enclosing node in the parse hierarchy.
            get;
            set;
        }

        /**
         * Returns the children for this node.
         * @return <code>null</code> if the node has no children.
         */
        Winista.Text.HtmlParser.Util.NodeList Children
        {
            // Null rather than an empty list when there are no children, so callers must check
            // before iterating.
            get;
            set;
        }

        /// <summary>
        /// Read-only, like LastChild and both sibling properties; Parent and Children are the only
        /// tree links with setters in this contract.
        /// </summary>
        INode FirstChild
        {
            get;
        }


        INode LastChild
        {
            get;
        }

        /**
        * Get the previous sibling to this node.
        * @return The previous sibling.
        */
        INode PreviousSibling
        {
            // Sibling links have no setter in this contract.
            get;
        }

        /**
        * Get the next sibling to this node.
        * @return The next sibling.
        */
        INode NextSibling
        {
            get;
        }

        /**
        * Visitor pattern routine.
        * The host calls this method when it is visiting the object.
        * @param visitor The visitor object.
        * @see org.htmlparser.visitors.NodeVisitor
        */
        void Accept(NodeVisitor visitor);

        /// <summary>
        /// IRemark and IText declare the same GetText and SetText signatures again, so a single
        /// public method in an implementing class satisfies both.
        /// </summary>
        String GetText();

        void SetText(String text);

        void DoSemanticAction();
    }
}
