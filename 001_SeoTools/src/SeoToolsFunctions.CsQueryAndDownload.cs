using System;
using ExcelDna.Integration;
using ExcelDna.Registration;
using System.IO;
using System.Threading.Tasks;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;
using System.Threading;
using HtmlAgilityPack;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        [ExcelFunction(Description = "Returns the texts or attribute values of the elements that a CSS selector finds on the page of the url.", Category = "SeoTools", IsMacroType = true)]
        public async static Task<object> CsQueryOnUrl(string url, string selector, string valuesType, string httpSettings, string proxy)
        {
            object result;
            CancellationTokenSource tmpToken = null;
            try
            {
                // Linked to the global token so a global cancel also stops this fetch.
                tmpToken = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken[] { ApplicationLevelUdfCancellationTokenSource.Token });
                // Validation runs inside the try, so a missing argument is also routed through the
                // error handler.
                Required(url, Module1.adf<string>(1736881628u));
                Required(selector, Module1.ade<string>(916672319u));
                // A null proxy is replaced with a default before fetching.
                proxy = proxy ?? Module1.adf<string>(2594190406u);
                object[,] values = await _CsQueryOnUrl(url, selector, valuesType, HttpSettings.Parse(httpSettings), proxy, tmpToken.Token);
                result = Adjust(values);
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
            finally
            {
                tmpToken?.Dispose();
            }
            return result;
        }

        public async static Task<object[,]> _CsQueryOnUrl(string url, string selector, string valuesType, HttpSettings httpSettings = null, string proxy = null, CancellationToken token = default(CancellationToken))
        {
            SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, null, token, false, false);
            string[] values = fetchResult.CsQuery.GetInnerTexts(selector, valuesType, proxy);
            Tracker.Track(Module1.adg<string>(3898790783u), maxEvents: 1);
            // The one-dimensional result is transposed so the values fill a single column rather
            // than a row.
            return ArrayUtils.Transpose(values);
        }

        public async static Task<object> DownloadFileAsync(string url, string uploadDirectory, string guid, CancellationToken token = default(CancellationToken))
        {
            object result;
            CancellationTokenSource tmpToken = null;
            try
            {
                tmpToken = CancellationTokenSource.CreateLinkedTokenSource(token, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, Module1.adf<string>(1736881628u));
                Required(uploadDirectory, Module1.adf<string>(422264650u));
                DirectoryInfo directory = new DirectoryInfo(uploadDirectory);
                // The folder must exist before the download starts, so it is created on first use.
                if (!directory.Exists)
                {
                    directory.Create();
                }
                result = await DownloadFileThrottler.RunAsync<string>(() => SeoToolsFetcher.DownloadFileAsync(url, uploadDirectory, guid, tmpToken.Token));
                Tracker.Track(Module1.adg<string>(4036889099u), maxEvents: 1);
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
            finally
            {
                tmpToken?.Dispose();
            }
            return result;
        }

        public async static Task<object> GetTextOnUrlAsync(string url, string proxy, CancellationToken token = default(CancellationToken))
        {
            return await GetTextOnUrl(url, false, proxy, token);
        }

    }
}
