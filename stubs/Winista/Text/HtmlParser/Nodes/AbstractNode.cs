// Stands in for the Winista HTML lexer: what every node kind shares (its span of the page and its tree links).
using System;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Util;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser.Nodes
{
    public abstract class AbstractNode : INode
    {
        protected AbstractNode(Page page, int start, int end)
        {
            Page = page;
            StartPosition = start;
            EndPosition = end;
        }

        public int StartPosition { get; set; }
        public int EndPosition { get; set; }
        public Page Page { get; set; }
        public INode Parent { get; set; }
        public NodeList Children { get; set; }

        public INode FirstChild { get { return Children == null || Children.Count == 0 ? null : Children[0]; } }
        public INode LastChild { get { return Children == null || Children.Count == 0 ? null : Children[Children.Count - 1]; } }
        public INode PreviousSibling { get { return Sibling(-1); } }
        public INode NextSibling { get { return Sibling(1); } }

        private INode Sibling(int step)
        {
            if (Parent == null || Parent.Children == null)
                return null;
            int i = Parent.Children.IndexOf(this) + step;
            return i >= 0 && i < Parent.Children.Count ? Parent.Children[i] : null;
        }

        /// <summary>The node's source text, as written in the page.</summary>
        public String ToHtml()
        {
            return Page.GetText(StartPosition, EndPosition);
        }

        /// <summary>
        /// A tag's plain text here is the text between its angle brackets. In HTMLParser a tag node
        /// gives an empty string.
        /// </summary>
        public String ToPlainTextString()
        {
            return GetText();
        }

        public override String ToString()
        {
            return ToHtml();
        }

        public void CollectInto(NodeList list, NodeFilter filter)
        {
            if (filter.Accept(this))
                list.Add(this);
            if (Children != null)
                foreach (INode child in Children)
                    child.CollectInto(list, filter);
        }

        public abstract void Accept(NodeVisitor visitor);

        public abstract String GetText();

        /// <summary>Puts the node on a page of its own that holds the new text.</summary>
        public abstract void SetText(String text);

        public void DoSemanticAction()
        {
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
