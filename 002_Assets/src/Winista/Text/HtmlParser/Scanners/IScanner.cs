/*
 * Lets a tag-specific scanner take a tag the lexer has just recognized, keep reading from that
 * lexer, use the stack of open tags for context, and return the finished tag.
 */
using Winista.Text.HtmlParser.Lex;
using Winista.Text.HtmlParser.Util;

namespace Winista.Text.HtmlParser.Scanners
{
    public interface IScanner
    {
        /// <summary>
        /// Process the link node that has just been recognised by the lexer.
        /// </summary>
        /// <param name="lexer">The source from which to grab additional text or tags.</param>
        /// <param name="stack">The tag stack for context.</param>
        /// <returns>The scanned tag.</returns>
        ITag Scan (ITag tag, Lexer lexer, NodeList stack);
    }
}
