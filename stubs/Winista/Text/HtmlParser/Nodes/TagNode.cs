// Stands in for the Winista HTML lexer: a start, end or empty tag with its attributes.
using System;
using System.Collections;
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Visitors;

namespace Winista.Text.HtmlParser.Nodes
{
    public class TagNode : AbstractNode, ITag
    {
        private String mTagName;
        private ArrayList mAttributes;

        /// <summary>attributes[0] holds the tag's name, the rest its attributes.</summary>
        public TagNode(Page page, int start, int end, ArrayList attributes) : base(page, start, end)
        {
            mTagName = ((TagAttribute)attributes[0]).Name.ToUpperInvariant();
            mAttributes = attributes.GetRange(1, attributes.Count - 1);
        }

        public String TagName { get { return mTagName; } }

        public ArrayList Attributes { get { return mAttributes; } }

        public bool IsEndTag()
        {
            return Page.Text[StartPosition + 1] == '/';
        }

        public bool IsEmptyXmlTag()
        {
            return !IsEndTag() && Page.Text[EndPosition - 2] == '/';
        }

        /// <summary>The text between '&lt;' and '&gt;'.</summary>
        public override String GetText()
        {
            return Page.GetText(StartPosition + 1, EndPosition - 1);
        }

        /// <summary>Takes the text of a whole tag, as "&lt;font color=\"ff0000\"&gt;".</summary>
        public override void SetText(String text)
        {
            Lexer lexer = new Lexer(text);
            TagNode tag = (TagNode)lexer.NextNode();
            Page = tag.Page;
            StartPosition = tag.StartPosition;
            EndPosition = tag.EndPosition;
            mTagName = tag.mTagName;
            mAttributes = tag.mAttributes;
        }

        public override void Accept(NodeVisitor visitor)
        {
            if (IsEndTag())
                visitor.VisitEndTag(this);
            else
                visitor.VisitTag(this);
        }
    }
}
