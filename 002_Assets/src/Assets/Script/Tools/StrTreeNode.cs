/*
 * One node of the tree that HtmlParse.DoParseString builds: the root (no Name), a tag (its Name and
 * the tag types and values it raised, its children the text and tags inside it), or a text (Text).
 */
using System.Collections.Generic;

namespace Assets.Script.Tools
{
    public class StrTreeNode
    {
        public string Name;
        public List<HtmlTagType> Tags = new List<HtmlTagType>();
        public List<string> Values = new List<string>();
        public string Text;
        public StrTreeNode Parent;
        public List<StrTreeNode> Children = new List<StrTreeNode>();

        public StrTreeNode(string name, StrTreeNode parent)
        {
            Name = name;
            Parent = parent;
            if (parent != null)
                parent.Children.Add(this);
        }
    }
}
