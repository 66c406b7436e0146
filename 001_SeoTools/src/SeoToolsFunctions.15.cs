using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.ExecutionHandlers;
using SeoTools.Tracking;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        #region Tag: HTML

        [ExcelFunction(Description = "Returns the HTML canonical on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlCanonical([ExcelArgument(Description = "Page url")] string url,
            CancellationToken ct)
        {
            // The async lookup runs through Exec with the cancellation token that is handed to
            // this function.
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlCanonical(ct).ConfigureAwait(false);
                // A null, empty or error result is replaced with S.Empty, so the cell never gets
                // that value directly. The other fetch functions below follow the same pattern.
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Html decodes a string.", Category = "SeoTools")]
        public static string HtmlDecode([ExcelArgument(Description = "")] string input)
        {
            // Null or empty input returns before tracking, so blank cells are never counted as
            // uses.
            if (input.IsNullOrEmpty()) return string.Empty;
            Tracker.Track("UDFs_HTML_HtmlDecode", null, 1);
            return System.Net.WebUtility.HtmlDecode(input);
        }

        [ExcelFunction(Description = "Html encodes a string.", Category = "SeoTools")]
        public static string HtmlEncode([ExcelArgument(Description = "")] string input)
        {
            if (input.IsNullOrEmpty()) return String.Empty;

            // Encoding runs first so that &, <, > and quotes are already escaped. Numeric
            // references added afterwards are not encoded again. In the other order, the & of
            // "&#233;" would become "&amp;".
            var unicodeChars = System.Net.WebUtility.HtmlEncode(input).ToCharArray();
            // This is only a starting capacity of the input length plus 10%, e.g. 200 chars gives
            // 220. The builder grows as needed when the encoded text is longer.
            var result = new System.Text.StringBuilder(input.Length + (int) (input.Length*0.1));

            for (var i = 0; i < unicodeChars.Length; i++)
            {
                var c = unicodeChars[i];
                var unicodeValue = (int) c;

                // Each UTF-16 code unit above 127 is written as a decimal reference, so the output
                // is plain ASCII. For example, "é" (233) becomes "&#233;". A character outside the
                // Basic Multilingual Plane arrives as two surrogate units (55296–57343), so it
                // yields two references, not one.
                if (unicodeValue > 127)
                {
                    result.AppendFormat("&#{0};", unicodeValue);
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        [ExcelFunction(Description = "Returns the inner text of the first HTML element with specified tagName (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlFirst([ExcelArgument(Description = "")] string url, [ExcelArgument(Description = "Name of element")] string tagName, [ExcelArgument(Description = "Retreive the n'th element found on page (optional; default 1)")] int index, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                // tagName and index are passed on exactly as received.
                var s = await url.HtmlFirst(tagName, index, ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the first HTML H1 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlH1([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlH1(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the first HTML H2 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlH2([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlH2(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the first HTML H3 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlH3([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlH3(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns arbitrary HTML meta content on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlMeta([ExcelArgument(Description = "Page url")] string url,
            [ExcelArgument(Description = "The name of the meta tag (author, googlebot, robots, keywords, description, refresh, copyright, contact, last-modified, cache-control, content-language, content-type, expires, pragma)")] string metaName,
            CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlMeta(metaName, ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the HTML meta description on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlMetaDescription([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlMetaDescription(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the HTML meta keywords on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlMetaKeywords([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlMetaKeywords(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns HTML meta robots on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlMetaRobots([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlMetaRobots(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        [ExcelFunction(Description = "Returns the HTML title on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HtmlTitle([ExcelArgument(Description = "")] string url, CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                var s = await url.HtmlTitle(ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        #endregion

        #region Tag: Http

        [ExcelFunction(Description = "Returns response HTTP header (cached).", Category = "SeoTools", IsMacroType = true)]
        [SuppressInDialog]
        public static async Task<object> HttpHeader([ExcelArgument(Description = "Page url")] string pageUrl,
            [ExcelArgument(Description = "Header name (optional). Leave blank to get all headers")] string headerName,
            CancellationToken ct)
        {
            return await Exec(ct, async () =>
            {
                // headerName is forwarded even when blank; the parameter text says a blank name
                // means all headers.
                var s = await pageUrl.HttpHeader(headerName, ct).ConfigureAwait(false);
                return s.IsNullOrEmptyOrError() ? S.Empty : s;
            });
        }

        #endregion
    }
}
