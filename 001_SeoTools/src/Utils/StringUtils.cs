/*
 * Text helpers shared by the worksheet functions, the spider columns, the connectors and the
 * cache: trimming ("eating") characters at either end, wildcard patterns, tag and whitespace
 * clean-up, number and date tests, hashes, CSV splitting and the property names understood by
 * UriUtils.UrlProperty. Most helpers are also extension methods on string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SeoTools.Utils
{
    public static class StringUtils
    {
        #region url properties

        // UriUtils.UrlProperty trims and lowers the requested property before comparing it with
        // these names.
        public const string PROPERTY_TRAGET_NAME = "name";
        public const string PROPERTY_TARGET_URL = "absolute";
        public const string PROPERTY_TARGET_ANCHOR = "fragment";
        public const string PROPERTY_URL_SCHEME = "scheme";
        public const string PROPERTY_URL_HOST = "host";
        public const string PROPERTY_URL_AUTHORITY = "authority";
        public const string PROPERTY_URL_PORT = "port";
        public const string PROPERTY_URL_PATH = "left";
        public const string PROPERTY_URL_LEVEL = "depth";
        public const string PROPERTY_URL_QUERY = "query";
        public const string PROPERTY_URL_EXTENTION = "extension";
        public const string PROPERTY_URL_EXTENTION_ = "extention";
        public const string PROPERTY_URL_FILE = "file";
        public const string PROPERTY_URL_DIRECTORY = "path";
        public const string PROPERTY_URL_USER = "user";
        public const string PROPERTY_URL_BASE = "origin";
        public const string PROPERTY_URL_DOMAIN = "domain";
        public const string PROPERTY_URL_DOMAIN_ = "domainname";
        public const string PROPERTY_URL_TLD = "tld";
        public const string PROPERTY_URL_REGISTRAR = "registrar";

        #endregion

        #region eat

        /// <summary>
        /// Removes every leading c, so "??a=1" gives "a=1".
        /// </summary>
        public static string EatLeft(this string text, char c)
        {
            return text?.TrimStart(c);
        }

        /// <summary>
        /// Removes every trailing c, so "http://a.com//" gives "http://a.com".
        /// </summary>
        public static string EatRight(this string text, char c)
        {
            return text?.TrimEnd(c);
        }

        /// <summary>
        /// Removes the suffix as long as the text ends with it, so "8.1.0.0" with ".0" gives "8.1".
        /// </summary>
        public static string EatRight(this string text, string suffix)
        {
            if (text == null || string.IsNullOrEmpty(suffix)) return text;
            while (text.EndsWith(suffix))
                text = text.Substring(0, text.Length - suffix.Length);
            return text;
        }

        /// <summary>
        /// Removes leading characters as long as the predicate holds for them.
        /// </summary>
        public static string EatLeft(this string text, Func<char, bool> predicate)
        {
            if (text == null) return null;
            var i = 0;
            while (i < text.Length && predicate(text[i])) i++;
            return text.Substring(i);
        }

        /// <summary>
        /// Removes trailing characters as long as the predicate holds for them.
        /// </summary>
        public static string EatRight(this string text, Func<char, bool> predicate)
        {
            if (text == null) return null;
            var i = text.Length;
            while (i > 0 && predicate(text[i - 1])) i--;
            return text.Substring(0, i);
        }

        #endregion

        /// <summary>
        /// Builds an anchored regex from a wildcard pattern: '*' is any run of characters and '?'
        /// one character, so "*page*" matches every text containing "page".
        /// </summary>
        public static Regex WildcardToRegex(this string pattern, RegexOptions options)
        {
            var expr = "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return new Regex(expr, options);
        }

        /// <summary>
        /// Upper-cases the first character and leaves the rest as it is: "final" gives "Final".
        /// </summary>
        public static string Capitalize(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// Counts the non-overlapping occurrences of value in text.
        /// </summary>
        public static int CountOccurrences(this string text, string value, bool ignoreCase)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(value)) return 0;
            var comparison = ignoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            var count = 0;
            var index = text.IndexOf(value, 0, comparison);
            while (index >= 0)
            {
                count++;
                index = text.IndexOf(value, index + value.Length, comparison);
            }
            return count;
        }

        /// <summary>
        /// Turns every "\n" that has no "\r" before it into "\r\n", as text boxes expect.
        /// </summary>
        public static string FixLonelyLf(this string text)
        {
            if (text == null) return null;
            return Regex.Replace(text, "(?<!\r)\n", "\r\n");
        }

        /// <summary>
        /// Removes everything that looks like a markup tag.
        /// </summary>
        public static string StripTags(this string text)
        {
            if (text == null) return null;
            return Regex.Replace(text, "<[^>]*>", "");
        }

        /// <summary>
        /// Replaces every run of whitespace and line breaks by one space.
        /// </summary>
        public static string NormalizeWhitespace(this string text)
        {
            if (text == null) return null;
            return Regex.Replace(text, @"\s+", " ");
        }

        /// <summary>
        /// Removes all whitespace.
        /// </summary>
        public static string StripWhitespace(string text)
        {
            if (text == null) return null;
            return Regex.Replace(text, @"\s+", "");
        }

        public static bool IsInteger(this string text)
        {
            return int.TryParse(text, out _);
        }

        public static bool IsDouble(string text)
        {
            return double.TryParse(text, out _);
        }

        public static bool IsDateTime(string text)
        {
            return DateTime.TryParse(text, out _);
        }

        /// <summary>
        /// The MD5 digest of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string Md5(this string text)
        {
            using (var md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// The SHA-512 digest of the UTF-8 text as 128 lower-case hex digits.
        /// </summary>
        public static string ComputeSHA512Hash(string text)
        {
            using (var sha = SHA512.Create())
            {
                return ToHex(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string ToHex(byte[] bytes)
        {
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>
        /// GZip-compresses the UTF-8 text and returns it Base64-encoded.
        /// </summary>
        public static string CompressString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Prepends "http://" to an address given without a scheme, e.g. "example.com/a".
        /// </summary>
        public static string AdjustUrl(string url)
        {
            if (url == null) return null;
            url = url.Trim();
            if (!url.Contains("://"))
                url = "http://" + url;
            return url;
        }

        /// <summary>
        /// The text after the last separator: "example.co.uk" with '.' gives "uk". Text without
        /// the separator is returned whole.
        /// </summary>
        public static string GetSuffix(string text, char separator)
        {
            if (text == null) return null;
            return text.Substring(text.LastIndexOf(separator) + 1);
        }

        /// <summary>
        /// Replaces only the first occurrence of search.
        /// </summary>
        public static string ReplaceFirst(string text, string search, string replace, bool ignoreCase)
        {
            var index = text.IndexOf(search, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            if (index < 0) return text;
            return text.Substring(0, index) + replace + text.Substring(index + search.Length);
        }

        /// <summary>
        /// Longest common subsequence of the two strings (characters in order, not necessarily
        /// adjacent).
        /// </summary>
        public static string LCS(string s1, string s2)
        {
            var lengths = new int[s1.Length + 1, s2.Length + 1];
            for (var i = s1.Length - 1; i >= 0; i--)
            {
                for (var j = s2.Length - 1; j >= 0; j--)
                {
                    lengths[i, j] = s1[i] == s2[j]
                        ? lengths[i + 1, j + 1] + 1
                        : Math.Max(lengths[i + 1, j], lengths[i, j + 1]);
                }
            }

            var sb = new StringBuilder();
            int x = 0, y = 0;
            while (x < s1.Length && y < s2.Length)
            {
                if (s1[x] == s2[y])
                {
                    sb.Append(s1[x]);
                    x++;
                    y++;
                }
                else if (lengths[x + 1, y] >= lengths[x, y + 1])
                    x++;
                else
                    y++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lower-case text with accents removed and every run of other characters turned into one
        /// '-': "Crème Brûlée, 2 pers." gives "creme-brulee-2-pers".
        /// </summary>
        public static string FriendlyUrl(string text)
        {
            var decomposed = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            foreach (var c in decomposed)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            var url = sb.ToString().Normalize(NormalizationForm.FormC).ToLowerInvariant();
            url = Regex.Replace(url, "[^a-z0-9]+", "-");
            return url.Trim('-');
        }

        /// <summary>
        /// Turns a column header into a name usable as a template variable: words are joined and
        /// capitalized, other characters dropped, so "page title" gives "PageTitle".
        /// </summary>
        public static string FriendlyIdentifier(string text)
        {
            var words = Regex.Split(text ?? "", @"[^\p{L}\p{Nd}_]+").Where(w => w.Length > 0);
            return string.Concat(words.Select(w => w.Capitalize()));
        }

        /// <summary>
        /// Turns the text of a JSON array into its items joined with commas: ["a","b"] gives
        /// "a,b". Any other text is returned unchanged.
        /// </summary>
        public static string FlatArray(string value)
        {
            if (value == null || !value.TrimStart().StartsWith("[")) return value;
            var array = JArray.Parse(value);
            return string.Join(",", array.Select(e => e is JValue ? e.ToString() : e.ToString(Formatting.None)));
        }

        /// <summary>
        /// Splits delimited text into rows of fields. Fields may be quoted with '"', with "" for a
        /// quote inside; separators and line breaks inside quotes belong to the field. A leading
        /// byte order mark of the given encoding is dropped, and so is an empty last line.
        /// </summary>
        public static List<string[]> ParseCsv(string text, string separator, Encoding encoding)
        {
            var rows = new List<string[]>();
            if (string.IsNullOrEmpty(text)) return rows;

            var preamble = encoding != null ? encoding.GetString(encoding.GetPreamble()) : "";
            if (preamble.Length > 0 && text.StartsWith(preamble))
                text = text.Substring(preamble.Length);
            text = text.TrimStart('\uFEFF');

            var row = new List<string>();
            var field = new StringBuilder();
            var inQuotes = false;
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (inQuotes)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i += 2;
                            continue;
                        }
                        inQuotes = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                    i++;
                }
                else if (c == '"' && field.Length == 0)
                {
                    inQuotes = true;
                    i++;
                }
                else if (string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    row.Add(field.ToString());
                    field.Clear();
                    i += separator.Length;
                }
                else if (c == '\r' || c == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row.ToArray());
                    row = new List<string>();
                    i += (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ? 2 : 1;
                }
                else
                {
                    field.Append(c);
                    i++;
                }
            }

            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row.ToArray());
            }

            return rows;
        }
    }
}
