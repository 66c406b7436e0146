/*
 * Small extension methods on strings, cell values, numbers and string builders that the
 * worksheet functions, parameters, parsers and analysis code call in the fluent form. The URL
 * ones forward to UriUtils and the cell-value ones to ExcelUtils.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SeoTools.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Throws ArgumentNullException naming the argument when value is null.
        /// </summary>
        public static void CheckNull(this object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Raises value to minimum when it is below it: 0.IfLess(1) gives 1.
        /// </summary>
        public static int IfLess(this int value, int minimum)
        {
            return value < minimum ? minimum : value;
        }

        /// <summary>
        /// Cell value as text; null, empty, missing and error values give "".
        /// </summary>
        public static string ConvertToString(this object value)
        {
            if (ExcelUtils.IsNullOrEmpty(value)) return string.Empty;
            return value.ToString();
        }

        public static bool IsNullOrEmpty(this object value)
        {
            return ExcelUtils.IsNullOrEmpty(value);
        }

        public static DateTime ParseDate(this object value)
        {
            return ExcelUtils.ParseDate(value);
        }

        public static bool IsGuid(this string text)
        {
            return Guid.TryParse(text, out _);
        }

        /// <summary>
        /// Turns an identifier into a title: "maxResults", "max_results" and "max-results" all
        /// give "Max Results".
        /// </summary>
        public static string FriendlyName(this string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) return identifier;
            var spaced = Regex.Replace(identifier, @"(?<=[\p{Ll}\p{Nd}])(?=\p{Lu})", " ");
            var words = spaced.Split(new[] { ' ', '_', '-' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(" ", words.Select(w => w.Capitalize()));
        }

        /// <summary>
        /// Strips an outer call of the named function: "keys($.a)" with "keys" gives "$.a" and
        /// sets wrapped; any other expression is returned unchanged.
        /// </summary>
        public static string WrapedInFunction(this string expr, string functionName, out bool wrapped)
        {
            var trimmed = expr?.Trim() ?? "";
            wrapped = trimmed.StartsWith(functionName + "(") && trimmed.EndsWith(")");
            return wrapped ? trimmed.Substring(functionName.Length + 1, trimmed.Length - functionName.Length - 2) : expr;
        }

        /// <summary>
        /// Page text without scripts, styles, comments and tags, entities decoded.
        /// </summary>
        public static string StripHtmlTags(this string html)
        {
            if (html == null) return null;
            var text = Regex.Replace(html, @"<(script|style)\b[^>]*>.*?</\1\s*>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, "<!--.*?-->", " ", RegexOptions.Singleline);
            text = Regex.Replace(text, "<[^>]*>", " ");
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Number of whitespace-separated words that hold at least one letter or digit.
        /// </summary>
        public static int WordCount(this string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            return Regex.Split(text, @"\s+").Count(w => w.Any(char.IsLetterOrDigit));
        }

        public static string UrlProperty(this string url, string property, string queryParam = null, string queryValue = null, string onError = "?")
        {
            return UriUtils.UrlProperty(url, property, queryParam, queryValue, onError);
        }

        public static Uri ParseUrl(this string href, Uri baseUri, bool removeFragment, out bool isInternal)
        {
            return UriUtils.ParseUrl(href, baseUri, removeFragment, out isInternal);
        }

        public static bool IsInternalUrl(this string href, Uri baseUri)
        {
            return UriUtils.IsInternalUrl(href, baseUri);
        }

        /// <summary>
        /// Removes every trailing c, so the empty arguments at the end of a built formula go:
        /// "F(\"a\",5,," gives "F(\"a\",5".
        /// </summary>
        public static StringBuilder EatLeft(this StringBuilder sb, char c)
        {
            var length = sb.Length;
            while (length > 0 && sb[length - 1] == c) length--;
            sb.Length = length;
            return sb;
        }
    }
}
