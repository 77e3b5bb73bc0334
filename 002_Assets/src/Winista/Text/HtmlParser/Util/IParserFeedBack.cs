/*
 * Receives parser messages at three levels; only errors carry a ParserException.
 */
using System;

namespace Winista.Text.HtmlParser.Util
{
    public interface IParserFeedBack
    {
        void Info (String message);
        void Warning (String message);
        void Error (String message, ParserException e);
    }
}
