/*
 * The page metrics behind LinkCount and the Page* worksheet functions: each fetches the page
 * (cached, through SeoToolsFetcher, cancelled by the caller's token or the add-in-wide one) and
 * measures it. Sizes are bytes of the body in the page's own encoding; the code is what remains
 * of the page after its text (HtmlTextAnalysis.CalculateTextSize).
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools
{
    internal static class BasicData
    {
        /// <summary>
        /// Links on the page: "internal" or "external" ones (judged against the fetched URL), any
        /// other type counts all; distinct counts each link once.
        /// </summary>
        internal static async Task<object> LinkCount(string url, string type, bool distinct, HttpSettings settings, CancellationToken ct)
        {
            var fetchResult = await Fetch(url, settings, ct);
            switch ((type ?? "").Trim().ToLower())
            {
                case "internal":
                    return HtmlAnalysis.LinkCountInternal(fetchResult.HtmlDocument, fetchResult.Url, distinct);
                case "external":
                    return HtmlAnalysis.LinkCountExternal(fetchResult.HtmlDocument, fetchResult.Url, distinct);
                default:
                    return HtmlAnalysis.LinkCount(fetchResult.HtmlDocument, distinct);
            }
        }

        /// <summary>Bytes of the whole page.</summary>
        internal static async Task<object> PageSize(string url, CancellationToken ct)
        {
            return Size(await Fetch(url, null, ct));
        }

        /// <summary>Bytes of the page that are not its text.</summary>
        internal static async Task<object> PageCodeSize(string url, CancellationToken ct)
        {
            var fetchResult = await Fetch(url, null, ct);
            return Size(fetchResult) - TextSize(fetchResult);
        }

        /// <summary>Text bytes per code byte, as AlnHtmlTextRatio: 2500 text bytes of 10000 give 2500 / 7500.</summary>
        internal static async Task<object> PageCodeToTextRatio(string url, CancellationToken ct)
        {
            var fetchResult = await Fetch(url, null, ct);
            var textSize = TextSize(fetchResult);
            return (double)textSize / (Size(fetchResult) - textSize);
        }

        /// <summary>The web name of the page's encoding, such as "utf-8".</summary>
        internal static async Task<object> PageEncoding(string url, CancellationToken ct)
        {
            return (await Fetch(url, null, ct)).Encoding.WebName;
        }

        private static async Task<SeoToolsFetcher.FetchResult> Fetch(string url, HttpSettings settings, CancellationToken ct)
        {
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct, SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
            return await SeoToolsFetcher.FetchAsync(url, default(bool?), settings, null, cts.Token);
        }

        private static int Size(SeoToolsFetcher.FetchResult fetchResult)
        {
            return fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
        }

        private static int TextSize(SeoToolsFetcher.FetchResult fetchResult)
        {
            return HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);
        }
    }
}
