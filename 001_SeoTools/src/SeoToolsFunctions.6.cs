using System;
using ExcelDna.Integration;
using ExcelDna.Registration;
using System.IO;
using System.Threading.Tasks;
using SeoTools.Exceptions;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;
using SeoTools.Utils.ApiConnectors;
using System.Threading;
using HtmlAgilityPack;
using static SeoTools.Module1;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        public async static Task<object> CsQueryOnUrl(string url, string selector, string valuesType, string httpSettings, string proxy)
        {
            object result;
            try
            {
                // Linked to the global token so a global cancel also stops this fetch.
                CancellationTokenSource tmpToken = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] { GlobalCancellation.Token });
                // Validation runs inside the try, so a missing argument is also routed through the
                // error handler.
                ValidateRequired(url, Module1.adf<string>(1736881628u));
                ValidateRequired(selector, Module1.ade<string>(916672319u));
                // A null proxy is replaced with a default before fetching.
                proxy = proxy ?? Module1.adf<string>(2594190406u);
                object[,] values = await _CsQueryOnUrl(url, selector, valuesType, HttpSettings.Parse(httpSettings), proxy, tmpToken.Token);
                result = ToExcelValue<object>(values);
            }
            catch (Exception generalExcepiton)
            {
                // Failures are not rethrown; the handler's return value, built with the call's
                // arguments, becomes the function's result.
                result = ErrorManager.Instance.HandleError(Module1.adg<string>(3701535867u), generalExcepiton, null, true, new
                {
                    url = url,
                    selector = selector,
                    valuesType = valuesType,
                    httpSettings = httpSettings,
                    proxy = proxy
                });
            }
            return result;
        }

        public async static Task<object[,]> _CsQueryOnUrl(string url, string selector, string valuesType, HttpSettings httpSettings = null, string proxy = null, CancellationToken token = default(CancellationToken))
        {
            SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, null, token, false, false);
            string[] values = fetchResult.CsQuery.GetInnerTexts(selector, valuesType, proxy);
            Tracker.Track(Module1.adg<string>(3898790783u), null, 1);
            // The one-dimensional result is transposed so the values fill a single column rather
            // than a row.
            return ArrayUtils.Transpose(values);
        }

        public async static Task<object> DomainAge(string domain, CancellationToken token = default(CancellationToken))
        {
            // The linked source lets either the caller's token or the global cancellation stop the
            // WHOIS lookup.
            CancellationTokenSource tmpToken = CancellationTokenSource.CreateLinkedTokenSource(token, GlobalCancellation.Token);
            object result;
            try
            {
                ValidateRequired(domain, Module1.adg<string>(3454967222u));
                domain = UriUtils.UrlProperty(domain, Module1.ade<string>(3306232668u), null, null, Module1.adf<string>(3861147097u));
                Nullable<DateTime> created = await WhoIs.GetDomainCreated(domain, tmpToken.Token);
                Tracker.Track(Module1.adf<string>(4248116747u), null, 1);
                if (created.HasValue)
                {
                    // Local time minus the registration date, rounded to whole days with
                    // Math.Round's default to-even rule: 365.6 days gives 366, and 364.5 gives
                    // 364.
                    TimeSpan age = DateTime.Now - created.Value;
                    result = (int)Math.Round(age.TotalDays);
                }
                else
                {
                    // A missing creation date returns 0, the same value a domain registered within
                    // the last half day would get.
                    result = 0;
                }
            }
            catch (Exception generalExcepiton)
            {
                result = ErrorManager.Instance.HandleError(Module1.adh<string>(2601582652u), generalExcepiton, Module1.adc<string>(3012438457u), true, new
                {
                    url = domain
                });
            }
            return result;
        }

        public async static Task<object> DownloadFileAsync(string url, string uploadDirectory, string guid, CancellationToken token = default(CancellationToken))
        {
            object result;
            try
            {
                CancellationTokenSource tmpToken = CancellationTokenSource.CreateLinkedTokenSource(token, GlobalCancellation.Token);
                ValidateRequired(url, Module1.adf<string>(1736881628u));
                ValidateRequired(uploadDirectory, Module1.adf<string>(422264650u));
                DirectoryInfo directory = new DirectoryInfo(uploadDirectory);
                // The folder must exist before the download starts, so it is created on first use.
                if (!directory.Exists)
                {
                    directory.Create();
                }
                result = await TaskQueue.RunAsync<string>(() => SeoToolsFetcher.DownloadFileAsync(url, uploadDirectory, guid, tmpToken.Token));
                Tracker.Track(Module1.adg<string>(4036889099u), null, 1);
            }
            catch (Exception e)
            {
                result = ErrorManager.Instance.HandleError(Module1.adh<string>(516385116u), e, null, true, new
                {
                    url = url,
                    upload_directory = uploadDirectory,
                    guid = guid
                });
            }
            return result;
        }

        public async static Task<object> GetTextOnUrlAsync(string url, string proxy, CancellationToken token = default(CancellationToken))
        {
            return await GetTextOnUrl(url, false, proxy, token);
        }

    }
}
