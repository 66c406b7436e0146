using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Newtonsoft.Json;
using SeoTools.Analysis;
using SeoTools.Utils;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

using SeoTools.Tracking;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        /// <summary>
        /// "Returns the content of a regexp group on a web page"
        /// Inputs:
        /// inputURL, regexpPattern, groupNumber, optFlags      
        /// </summary>
        /// <param name="url">URL of the page</param>
        /// <param name="pattern"> regexp pattern on wich we will "group"</param>
        /// <param name="maxResults">Group number</param>     
        /// <param name="settingsSpec">httpSettings</param>     
        /// <param name="useCache">Passed on as the pattern matching flag</param>     
        /// <returns>
        /// </returns>
        [ExcelFunction(Description = "Returns the content of a regexp group on a web page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<dynamic> RegexpFindOnUrl(string url, string pattern, int maxResults, string settingsSpec, bool useCache)
        {
            // Only the add-in-wide source is linked here, so this call has no caller token to observe.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(new[] { ApplicationLevelUdfCancellationTokenSource.Token });

            try
            {
                Required(url, nameof(url));
                Required(pattern, nameof(pattern));

                // maxResults is passed on as the group number and useCache as the case flag.
                var found = await _RegexpFindOnUrl(url, pattern, maxResults, HttpSettings.Parse(settingsSpec), useCache, cts.Token);

                return Adjust<object>(found);
            }
            catch (Exception error)
            {
                return ErrorManager.Instance.HandleError(nameof(RegexpFindOnUrl), error, null, true, new { url, pattern, maxResults, settingsSpec, useCache });
            }
            finally
            {
                cts.Dispose();
            }
        }

        public static async Task<object[,]> _RegexpFindOnUrl(string url, string pattern, int groupIndex, HttpSettings settings, bool caseSensitive, CancellationToken token)
        {
            var fetchResult = await SeoToolsFetcher.FetchAsync(url, null, settings, null, token, false, false);

            var options = RegexOptions.None;

            if (!caseSensitive)
                options = RegexOptions.IgnoreCase;

            var found = Regex.Matches(fetchResult.Body, pattern, options);

            Tracker.Track("RegexFind", maxEvents: 1);

            // Yields one value per match, in page order. A group number the pattern does not
            // define gives an empty string, not an error.
            return ArrayUtils.Transpose(found.Cast<Match>().Where(m => m.Success).Select(m => m.Groups[groupIndex].Value).ToArray());
        }

        [ExcelFunction(Description = "Returns the host name of an IP address (reverse DNS)", Category = "SeoTools", IsMacroType = true)]
        public static async Task<dynamic> ResolveHostName(string url, CancellationToken token)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, nameof(url));

                Tracker.Track(nameof(ResolveHostName), maxEvents: 1);

                var hostName = await HostResolver.GetHostNameAsync(url);

                // A null host name is returned as the configured error value, not as an empty
                // cell.
                return hostName ?? (object)SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            catch (Exception error)
            {
                // Errors here become plain text and do not pass through ErrorManager.
                return "Error: " + error.Message;
            }
            finally
            {
                cts?.Dispose();
            }
        }

        /// <summary>
        /// "Computes the median response time in milliseconds over a number of tests. Default wait between tests is 1000(ms)."
        /// Inputs:
        /// inputURL, numberOfTests, [waitTime]
        /// </summary>
        /// <param name="token">Cancellation token</param>
        /// <param name="url">URL of the page</param>
        /// <param name="sampleCount">number of tests</param>
        /// <param name="timeoutMs">Wait between tests in milliseconds</param>    
        /// <returns>
        /// </returns>
        [ExcelFunction(Description = "Computes the median response time in milliseconds over a number of tests. Default wait between tests is 1000(ms).", Category = "SeoTools", IsMacroType = true)]
        public static async Task<dynamic> RangeTestUrl(string url, int sampleCount, int timeoutMs, CancellationToken token)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, nameof(url));

                // A zero or negative count still makes one request.
                if (sampleCount <= 0)
                    sampleCount = 1;

                // A zero or negative wait falls back to 1000 ms.
                if (timeoutMs <= 0)
                    timeoutMs = 1000;

                var result = new long[sampleCount];

                for (var i = 0; i < sampleCount; i++)
                {
                    // Any failed fetch throws to the catch, so every slot is filled before the
                    // median is taken.
                    var fetchResult = await SeoToolsFetcher.FetchAsync(url, false, null, null, cts.Token, false, false);

                    result[i] = fetchResult.ResponseTime;

                    // The wait comes only between requests. For example, 3 samples at 1000 ms give
                    // two waits, about 2 s on top of the fetch times.
                    if (sampleCount > 1 && i + 1 < sampleCount)
                        await Task.Delay(timeoutMs, cts.Token);
                }

                // Tracking happens only after every sample has succeeded.
                Tracker.Track("RangeTestUrl", maxEvents: 1);

                return MathUtils.Median(result);
            }
            catch (Exception error)
            {
                return ErrorManager.Instance.HandleError(nameof(RangeTestUrl), error, null, true, new { url, sampleCount, timeoutMs });
            }
            finally
            {
                cts?.Dispose();
            }
        }
    }
}
