/*
 * Runs a CSS selector against a page parsed by CsQuery and turns the matched elements into
 * strings, as HtmlDocumentUtils.GetInnerTexts does for XPath: an attribute's values, outer or inner
 * HTML, or the decoded text with its whitespace normalised.
 */
using System.Linq;
using System.Net;
using CsQuery;

namespace SeoTools.Utils
{
    public static class CsQueryUtils
    {
        public static string[] GetInnerTexts(this CQ cq, string selector, string attribute = null, string mode = "text")
        {
            var matches = cq.Select(selector);

            // A non-empty attribute takes priority over the mode; an element without it gives "".
            if (!string.IsNullOrEmpty(attribute))
                return matches.Select(e => (e.GetAttribute(attribute) ?? "").Trim()).ToArray();
            if (mode == "html")
                return matches.Select(e => e.OuterHTML).ToArray();
            if (mode == "innerhtml")
                return matches.Select(e => e.InnerHTML).ToArray();
            return matches.Select(e => StringUtils.NormalizeWhitespace(WebUtility.HtmlDecode(e.Cq().Text()))).ToArray();
        }
    }
}
