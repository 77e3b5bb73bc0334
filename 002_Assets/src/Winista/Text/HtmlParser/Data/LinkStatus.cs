/*
 * Values run in declaration order, from Ok at 0 to AuthenticationRequired at 3.
 */
namespace Winista.Text.HtmlParser.Data
{
    /// <summary>
    ///     This indicates the status of a link.
    /// </summary>
    public enum LinkStatus
    {
        Ok,
        Redirected,
        Broken,
        AuthenticationRequired
    }
}
