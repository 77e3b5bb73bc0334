// Stands in for the Winista HTML lexer: the error raised on markup that can't be lexed.
using System;

namespace Winista.Text.HtmlParser.Util
{
    public class ParserException : Exception
    {
        public ParserException(String message) : base(message)
        {
        }
    }
}
