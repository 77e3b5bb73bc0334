// Stands in for the Winista HTML lexer: splits a page into text, remark (<!--...-->) and tag nodes, one per NextNode call.
using System;
using System.Collections;
using Winista.Text.HtmlParser.Nodes;
using Winista.Text.HtmlParser.Util;

namespace Winista.Text.HtmlParser.Lex
{
    public class Lexer : INodeFactory
    {
        private readonly Page mPage;
        private int mCursor;

        public Lexer(String text) : this(new Page(text))
        {
        }

        public Lexer(Page page)
        {
            mPage = page;
        }

        public Page Page { get { return mPage; } }

        /// <summary>
        /// The next node of the page, or null at its end. A '&lt;' that starts no tag (as in "a &lt; b")
        /// is text; a tag or remark that is not closed throws ParserException.
        /// </summary>
        public INode NextNode()
        {
            String s = mPage.Text;
            int start = mCursor;
            if (start >= s.Length)
                return null;
            if (String.CompareOrdinal(s, start, "<!--", 0, 4) == 0)
            {
                int close = s.IndexOf("-->", start + 4, StringComparison.Ordinal);
                if (close < 0)
                    throw Error("remark not closed", start);
                mCursor = close + 3;
                return CreateRemarkNode(mPage, start, mCursor);
            }
            // A '<' followed by '!' (outside a remark) or '?' counts as text here, so a doctype or
            // processing instruction becomes a text node, unlike the Winista lexer, which returns
            // these as tag nodes.
            if (s[start] == '<' && start + 1 < s.Length && (IsNameChar(s[start + 1]) || s[start + 1] == '/'))
                return ReadTag(start);
            int next = s.IndexOf('<', start + 1);
            mCursor = next < 0 ? s.Length : next;
            return CreateStringNode(mPage, start, mCursor);
        }

        private ITag ReadTag(int start)
        {
            String s = mPage.Text;
            int i = start + 1;
            if (s[i] == '/')
                i++;
            ArrayList attributes = new ArrayList();
            String name = ReadName(s, ref i);
            if (name.Length == 0)
                throw Error("tag name expected", i);
            // Only names and values are kept here, while the Winista lexer also stores the
            // whitespace between attributes as attribute entries.
            attributes.Add(new TagAttribute(name, null));
            while (true)
            {
                SkipSpace(s, ref i);
                if (i >= s.Length)
                    throw Error("tag not closed", start);
                if (s[i] == '>')
                    break;
                if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '>')
                {
                    i++;
                    break;
                }
                String attrName = ReadName(s, ref i);
                if (attrName.Length == 0)
                    throw Error("unexpected '" + s[i] + "' in tag", i);
                String value = null;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    SkipSpace(s, ref i);
                    value = ReadValue(s, ref i);
                }
                attributes.Add(new TagAttribute(attrName, value));
            }
            mCursor = i + 1;
            return CreateTagNode(mPage, start, mCursor, attributes);
        }

        private String ReadValue(String s, ref int i)
        {
            int start = i;
            if (i < s.Length && (s[i] == '"' || s[i] == '\''))
            {
                int close = s.IndexOf(s[i], i + 1);
                if (close < 0)
                    throw Error("attribute value not closed", start);
                i = close + 1;
                return s.Substring(start + 1, close - start - 1);
            }
            while (i < s.Length && s[i] != '>' && !Char.IsWhiteSpace(s[i]))
                i++;
            if (i == start)
                throw Error("attribute value expected", start);
            return s.Substring(start, i - start);
        }

        private static String ReadName(String s, ref int i)
        {
            int start = i;
            while (i < s.Length && IsNameChar(s[i]))
                i++;
            return s.Substring(start, i - start);
        }

        private static void SkipSpace(String s, ref int i)
        {
            while (i < s.Length && Char.IsWhiteSpace(s[i]))
                i++;
        }

        private static bool IsNameChar(char c)
        {
            return Char.IsLetterOrDigit(c) || c == '_' || c == '-';
        }

        private static ParserException Error(String what, int position)
        {
            return new ParserException(what + " at " + position);
        }

        public IText CreateStringNode(Page page, int start, int end)
        {
            return new TextNode(page, start, end);
        }

        public IRemark CreateRemarkNode(Page page, int start, int end)
        {
            return new RemarkNode(page, start, end);
        }

        /// <summary>attributes[0] holds the tag's name; the rest its attributes in order.</summary>
        public ITag CreateTagNode(Page page, int start, int end, ArrayList attributes)
        {
            return new TagNode(page, start, end, attributes);
        }
    }
}
