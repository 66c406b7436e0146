/*
 * Helpers of the page checks: the page's HTML text, fetched (and cached) through SeoToolsFetcher.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Checks
{
    public static class CheckUtils
    {
        public static async Task<string> GetHtmlString(string url, CancellationToken ct)
        {
            return (await SeoToolsFetcher.FetchAsync(url, ct).ConfigureAwait(false)).Body;
        }
    }
}
