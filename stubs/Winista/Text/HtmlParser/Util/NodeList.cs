// Stands in for the Winista HTML lexer: an ordered list of nodes (children, collected nodes, tag stacks).
using System.Collections.Generic;

namespace Winista.Text.HtmlParser.Util
{
    public class NodeList : List<INode>
    {
    }
}
