/*
 * Compares this object with another for sorting, returning an int.
 */
using System;

namespace Winista.Text.HtmlParser.Util.Sort
{
    public interface IOrdered
    {
        int Compare (Object that);
    }
}
