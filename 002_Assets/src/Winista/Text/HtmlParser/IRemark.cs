using System;

namespace Winista.Text.HtmlParser
{
    /// <summary>
    /// This interface defines the methods necessary for getting and setting remark text.
    /// </summary>
    public interface IRemark : System.ICloneable, INode
    {
        /// <summary>
        /// Gets the text of the remark node.
        /// </summary>
        /// <returns>The text of the remarks between &lt;!-- and -->.</returns>
        String GetText ();

        /// <summary>
        /// Sets the text of the remark node.
        /// </summary>
        /// <param name="text">The text of the remarks between &lt;!-- and -->.</param>
        void SetText (String text);
    }
}
