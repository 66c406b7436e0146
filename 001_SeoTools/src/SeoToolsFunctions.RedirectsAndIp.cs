using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;
using Task = System.Threading.Tasks.Task;
namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        [ExcelFunction(Description = "Returns the redirect chain of the url: every location it redirects to, in order.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> HttpStatusFinalLocation(string url, CancellationToken token = default(CancellationToken))
        {
            CancellationTokenSource cancellationTokenSource = null;
            try
            {
                // The linked token cancels when either the caller's token or ApplicationLevelUdfCancellationTokenSource.Token is
                // cancelled.
                cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, Module1.adh<string>(3244235241u));
                Tracker.Track(Module1.adf<string>(4098080506u), maxEvents: 1);

                var result = await HttpStatusLoader.GetHttpStatusFinalLocation(url, SeoToolsSettings.Instance.GlobalHttpSettings, cancellationTokenSource.Token);

                if (result.Any())
                {
                    // Drops the first entry so only the entries after it are returned. An empty
                    // list is left as is.
                    result.RemoveAt(0);
                }

                return Adjust(ArrayUtils.Transpose(result));
            }
            catch (Exception ex)
            {
                // Failures are returned as a cell value, along with the url, rather than thrown to
                // Excel.
                return ErrorManager.Instance.HandleError(Module1.adg<string>(1473072316u), ex, null, true, new { url });
            }
            finally
            {
                cancellationTokenSource?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the number of redirects before the url reaches its final location.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> HttpStatusFinalHop(string url, CancellationToken token = default(CancellationToken))
        {
            CancellationTokenSource cancellationTokenSource = null;
            try
            {
                cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, Module1.adc<string>(3466165284u));
                Tracker.Track(Module1.adh<string>(1405419588u), maxEvents: 1);

                var result = await HttpStatusLoader.GetHttpStatusFinalLocation(url, SeoToolsSettings.Instance.GlobalHttpSettings, cancellationTokenSource.Token);

                // No entries gives 0 rather than the -1 that the count below would give.
                if (!result.Any())
                {
                    return 0;
                }

                // The hop count is one less than the number of entries. For example, 3 entries
                // give 2 hops.
                return result.Count() - 1;

            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.adh<string>(3533648778u), ex, null, true, new { url });
            }
            finally
            {
                cancellationTokenSource?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the IP address of the url's host.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> IpAddress(string url, CancellationToken token = default(CancellationToken))
        {
            CancellationTokenSource cancellationTokenSource = null;
            try
            {
                cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, Module1.adf<string>(1736881628u));

                var host = UriUtils.UrlProperty(url, Module1.ade<string>(3958773255u), null, null, Module1.adf<string>(3861147097u));
                Tracker.Track(Module1.adc<string>(199276623u), maxEvents: 1);

                var address = await HostResolver.GetFirstAddressAsync(host);
                // A host that resolves to no address returns the configured error value instead of
                // an empty result.
                return address ?? SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.adf<string>(3886129121u), ex, null, true, new { url });
            }
            finally
            {
                cancellationTokenSource?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns true when the page of the url matches the regular expression.", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> RegexMatch(string url, string regex, bool caseSensetive = false)
        {
            CancellationTokenSource cancellationTokenSource = null;
            try
            {
                cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { ApplicationLevelUdfCancellationTokenSource.Token });

                Tracker.Track(Module1.adf<string>(1518954695u), maxEvents: 1);
                Required(url, Module1.adc<string>(3309906068u));
                Required(regex, Module1.adf<string>(2754953814u));

                var response = await SeoToolsFetcher.FetchAsync(url, cancellationTokenSource.Token, false, false);

                var regexOptions = RegexOptions.None;

                // Matching ignores case unless the caller asks for case-sensitive matching.
                if (!caseSensetive)
                {
                    regexOptions = RegexOptions.IgnoreCase;
                }
                // A null body is matched as empty text, so a missing body never throws here.
                return Regex.IsMatch(response.Body ?? "", regex, regexOptions);

            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError(Module1.ade<string>(1351699377u), ex, null, true, new { url, regex, caseSensetive });
            }
            finally
            {
                cancellationTokenSource?.Dispose();
            }
        }
    }
}
