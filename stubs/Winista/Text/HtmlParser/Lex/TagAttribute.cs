// Stands in for the Winista HTML lexer: one name="value" pair of a tag as the lexer read it.
using System;

namespace Winista.Text.HtmlParser.Lex
{
    public class TagAttribute
    {
        public TagAttribute(String name, String value)
        {
            Name = name;
            Value = value;
        }

        public String Name { get; private set; }

        /// <summary>Null when the attribute has no '=value'.</summary>
        public String Value { get; private set; }
    }
}
