// Stands in for the Winista HTML lexer: the text being lexed, which nodes address by start and end offsets.
using System;

namespace Winista.Text.HtmlParser.Lex
{
    public class Page
    {
        private readonly String mText;

        public Page(String text)
        {
            mText = text ?? String.Empty;
        }

        public String Text { get { return mText; } }

        /// <summary>The characters from start up to (not including) end.</summary>
        public String GetText(int start, int end)
        {
            return mText.Substring(start, end - start);
        }
    }
}
