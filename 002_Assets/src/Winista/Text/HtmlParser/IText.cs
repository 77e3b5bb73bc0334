using System;

namespace Winista.Text.HtmlParser
{
    /// <summary>
    /// This interface defines the methods necessary for getting and setting text.
    /// </summary>
    public interface IText : System.ICloneable, INode
    {
        /// <summary>
        /// Gets the text of the string node.
        /// </summary>
        /// <returns>The text of the node.</returns>
        String GetText ();

        /// <summary>
        /// Sets the text of the string node.
        /// </summary>
        /// <param name="text">The text of the string node.</param>
        void SetText (String text);
    }
}
