// Stands in for the Winista HTML lexer: a run of plain text between tags.
using System;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser.Nodes
{
    public class TextNode : AbstractNode, IText
    {
        public TextNode(Page page, int start, int end) : base(page, start, end)
        {
        }

        public override String GetText()
        {
            return ToHtml();
        }

        public override void SetText(String text)
        {
            Page = new Page(text);
            StartPosition = 0;
            EndPosition = Page.Text.Length;
        }

        public override void Accept(NodeVisitor visitor)
        {
            visitor.VisitStringNode(this);
        }
    }
}
