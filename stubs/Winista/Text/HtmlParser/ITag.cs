// Stands in for the Winista HTML lexer: the contract of a tag node (<name attr="value">, </name>, <name/>).
using System;
using System.Collections;

namespace Winista.Text.HtmlParser
{
    public interface ITag : INode
    {
        /// <summary>The tag's name in upper case, without the '/' of an end tag.</summary>
        String TagName { get; }

        /// <summary>The tag's attributes (Lex.TagAttribute) in the order written.</summary>
        ArrayList Attributes { get; }

        /// <summary>True for &lt;/name&gt;.</summary>
        bool IsEndTag();

        /// <summary>True for &lt;name ... /&gt;, which opens and closes at once.</summary>
        bool IsEmptyXmlTag();
    }
}
