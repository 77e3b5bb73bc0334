/*
 * Values run in declaration order, from Outlink at 0 to Other at 4.
 */
namespace Winista.Text.HtmlParser.Data
{
    /// <summary>
    /// Maintains the type of the link url.
    /// </summary>
    public enum LinkType
    {
        Outlink,
        MailLink,
        SciptLink,
        Ftp,
        Other
    }
}
