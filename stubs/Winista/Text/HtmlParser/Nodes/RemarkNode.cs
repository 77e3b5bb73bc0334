// Stands in for the Winista HTML lexer: a remark, <!--text-->.
using System;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser.Nodes
{
    public class RemarkNode : AbstractNode, IRemark
    {
        public RemarkNode(Page page, int start, int end) : base(page, start, end)
        {
        }

        /// <summary>The text between &lt;!-- and --&gt;.</summary>
        public override String GetText()
        {
            return Page.GetText(StartPosition + 4, EndPosition - 3);
        }

        public override void SetText(String text)
        {
            Page = new Page("<!--" + text + "-->");
            StartPosition = 0;
            EndPosition = Page.Text.Length;
        }

        public override void Accept(NodeVisitor visitor)
        {
            visitor.VisitRemarkNode(this);
        }
    }
}
