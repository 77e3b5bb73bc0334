/*
 * Builds the three node kinds, text, remark and tag, each from a start-to-end range of a page;
 * tags also receive attributes.
 */
using System.Collections;

using Winista.Text.HtmlParser.Lex;

namespace Winista.Text.HtmlParser
{
    public interface INodeFactory
    {
        IText CreateStringNode (Page page, int start, int end);
        IRemark CreateRemarkNode (Page page, int start, int end);
        ITag CreateTagNode (Page page, int start, int end, ArrayList attributes);
    }
}
