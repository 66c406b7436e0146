using System;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.Analysis;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        public static async Task<object> WhoIsDomainExpires(string url, CancellationToken cancellationToken)
        {
            // Declaring a variable for the result
            object result;

            try
            {
                // Creating a linked cancellation token source
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationSource.Token);

                // Validating the URL
                ValidateArgument(url, "url");

                // Reducing the URL to its domain name
                url = UriUtils.UrlProperty(url, "DomainName", null, null, "DomainNameNonWww");

                // Getting domain expiration date using WhoIs
                DateTime? date = await WhoIs.GetDomainExpires(url, linkedTokenSource.Token);

                // Tracking the action
                Tracker.Track("Who Is Domain Expires", null, 1);

                // Checking if the date has a value, else setting the result to the null value error
                result = date.HasValue ? (object)date.ToString() : SeoToolsConfig.ErrorNullValue;
            }
            catch (Exception ex)
            {
                // Handling errors
                result = ErrorManager.Instance.HandleError("WhoIsDomainExpires", ex, "URL: " + url + " XPath: " + "domain expires" , true, new { domain = url });
            }

            // Returning the result
            return result;
        }


        public static async Task<object> WhoIsDomainUpdated(string url, CancellationToken cancellationToken)
        {
            object result;
            try
            {
                // Linking lets either Excel's cancellation or the add-in-wide source stop the
                // lookup.
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationSource.Token);
                ValidateArgument(url, "url");
                // url is reassigned here, so if a later step fails, the error text and domain
                // field report the reduced name rather than the input.
                url = UriUtils.UrlProperty(url, "DomainName", null, null, "DomainNameNonWww");
                DateTime? date = await WhoIs.GetDomainUpdated(url, linkedTokenSource.Token);

                // Tracking runs only after a successful lookup, so failed calls are not counted.
                Tracker.Track("Who Is Domain Updated", null, 1);

                // A missing date becomes the configured null-value error instead of an empty cell;
                // a present date is formatted with the current culture.
                result = date.HasValue ? (object)date.ToString() : SeoToolsConfig.ErrorNullValue;
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError("WhoIsDomainUpdated", ex, "URL: " + url + " XPath: " + "domain last update", true, new { domain = url });
            }

            return result;
        }

        public static async Task<object> WordCountOnUrl(string url, CancellationToken cancellationToken)
        {
            object result;
            try
            {
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, CancellationSource.Token);
                ValidateArgument(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, linkedTokenSource.Token, false, false);
                
                Tracker.Track("Word Count On URL", null, 1);
                result = HtmlTextAnalysis.WordCount(fetchResult.HtmlDocument);
            }
            catch (Exception ex)
            {
                // Any exception, cancellation included, is returned as a cell value and not
                // rethrown.
                result = ErrorManager.Instance.HandleError("WordCountOnUrl", ex, null, true, new { url = url });
            }

            return result;
        }

        public static async Task<object> XPathOnUrl(string url, string xpath, string namespaces, string settingsText, string mode)
        {
            object result;
            try
            {
                // This function takes no caller token, so only the add-in-wide CancellationSource
                // can cancel the fetch.
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { CancellationSource.Token });

                ValidateArgument(url, "url");
                ValidateArgument(xpath, "xpath");

                // Any mode other than exactly "html" or "xml", including null or different casing,
                // falls back to "html".
                mode = mode != "html" && mode != "xml" ? "html" : mode;

                result = ToExcelResult<object>(await _XPathOnUrl(url, xpath, namespaces, HttpSettings.Parse(settingsText), mode, linkedTokenSource.Token));
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError(
                    "XPathOnUrl", ex, null, true, new { url = url, xpath = xpath, namespaces = namespaces, settings = settingsText, mode = mode });
            }

            return result;
        }

        /// <summary>
        /// Exceptions are not caught here; they reach the catch in XPathOnUrl and become a cell
        /// error there.
        /// </summary>
        public static async Task<object[,]> _XPathOnUrl(string url, string tagName, string attributeName, HttpSettings settings,
                    string className, CancellationToken token)
        {
            var fetchResult = await SeoToolsFetcher.FetchAsync(url, null, settings, null, token, false, false);

            var innerTexts = HtmlDocumentUtils.GetInnerTexts(fetchResult.HtmlDocument, tagName, attributeName, className);

            Tracker.Track("XPath On URL", null, 1);

            // Swaps rows and columns, so a 1×3 array of texts spills as 3 rows by 1 column.
            return ArrayUtils.Transpose<object>(innerTexts);
        }
    }
}
