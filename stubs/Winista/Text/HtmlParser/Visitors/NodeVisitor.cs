// Stands in for the Winista HTML lexer: the visitor that INode.Accept hands each node kind to.
namespace Winista.Text.HtmlParser.Visitors
{
    /// <summary>Override the visits wanted; the others ignore their node.</summary>
    public abstract class NodeVisitor
    {
        public virtual void VisitTag(ITag tag) { }
        public virtual void VisitEndTag(ITag tag) { }
        public virtual void VisitStringNode(IText text) { }
        public virtual void VisitRemarkNode(IRemark remark) { }
    }
}
