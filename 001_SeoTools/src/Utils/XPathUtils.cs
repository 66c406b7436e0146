/*
 * XPath helpers for the scraping functions.
 */
namespace SeoTools.Utils
{
    public static class XPathUtils
    {
        private const string Upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Lower = "abcdefghijklmnopqrstuvwxyz";

        // A predicate that is true where the attribute's value equals value in any letter case,
        // e.g. ("rel", "canonical") -> translate(@rel,'AB..','ab..')='canonical'.
        public static string CaseInsensitiveEqual(string attributeName, string value)
        {
            return string.Format("translate(@{0},'{1}','{2}')={3}", attributeName, Upper, Lower, Literal((value ?? "").ToLowerInvariant()));
        }

        private static string Literal(string s)
        {
            if (!s.Contains("'"))
                return "'" + s + "'";
            if (!s.Contains("\""))
                return "\"" + s + "\"";
            return "concat('" + s.Replace("'", "',\"'\",'") + "')";
        }
    }
}
