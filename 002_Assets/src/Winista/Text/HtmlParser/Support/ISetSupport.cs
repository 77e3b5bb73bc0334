/*
 * Adds insertion methods that return a bool, on top of the collection and list interfaces.
 */
using System;
using System.Collections;

namespace Winista.Text.HtmlParser.Support
{
    public interface ISetSupport : ICollection, IList
    {
        bool Add (Object obj);
        bool AddAll (ICollection c);
    }
}
