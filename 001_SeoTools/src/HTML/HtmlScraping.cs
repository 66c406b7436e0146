using SeoTools.Utils;

namespace SeoTools.HTML
{
    public static class HtmlScraping
    {
        public static string GetHtmlFirst(SeoToolsFetcher.FetchResult fetchResult, string tagName, int index)
        {
            // The position test applies per parent, so each parent yields its first index matches;
            // an index of zero or less matches nothing.
            string text = HtmlDocumentUtils.GetInnerText(fetchResult.HtmlDocument, "//" + tagName + "[position() <= " + index + "]", null);
            if (text == null)
            {
                return null;
            }
            return text.Trim();
        }

        public static string GetHtmlTitle(SeoToolsFetcher.FetchResult fetchResult)
        {
            string text = HtmlDocumentUtils.GetInnerText(fetchResult.HtmlDocument, "//title[position() <= 1]", null);
            if (text == null)
            {
                return null;
            }
            return text.Trim();
        }

        public static string GetHtmlMeta(SeoToolsFetcher.FetchResult fetchResult, string metaName)
        {
            // Only the attribute spellings name, Name and NAME match; mixed casings such as nAme
            // do not.
            string xPath = string.Format("//meta[{0} or {1} or {2}]",
                XPathUtils.CaseInsensitiveEqual("name", metaName), 
                XPathUtils.CaseInsensitiveEqual("Name", metaName), 
                XPathUtils.CaseInsensitiveEqual("NAME", metaName));
            // Returns the content attribute untrimmed, unlike the title reader.
            return HtmlDocumentUtils.GetInnerText(fetchResult.HtmlDocument, xPath, "content");
        }

		public static string GetHtmlCanonical(SeoToolsFetcher.FetchResult fetchResult)
		{
			string xPath = string.Format("//link[{0}]", XPathUtils.CaseInsensitiveEqual("rel", "canonical"));
			return HtmlDocumentUtils.GetInnerText(fetchResult.HtmlDocument, xPath, "href");
		}
	}
}
