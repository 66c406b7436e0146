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
        public static async Task<object> WordCountOnUrl(string url, CancellationToken cancellationToken)
        {
            object result;
            CancellationTokenSource linkedTokenSource = null;
            try
            {
                linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, linkedTokenSource.Token, false, false);
                
                Tracker.Track("Word Count On URL", maxEvents: 1);
                result = HtmlTextAnalysis.WordCount(fetchResult.HtmlDocument);
            }
            catch (Exception ex)
            {
                // Any exception, cancellation included, is returned as a cell value and not
                // rethrown.
                result = ErrorManager.Instance.HandleError("WordCountOnUrl", ex, null, true, new { url = url });
            }
            finally
            {
                linkedTokenSource?.Dispose();
            }

            return result;
        }

        [ExcelFunction(Description = "Returns the texts, HTML or attribute values that an XPath selects on a web page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> XPathOnUrl(string url, string xpath, string namespaces, string settingsText, string mode)
        {
            object result;
            CancellationTokenSource linkedTokenSource = null;
            try
            {
                // This function takes no caller token, so only the add-in-wide source can cancel
                // the fetch.
                linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(new[] { ApplicationLevelUdfCancellationTokenSource.Token });

                Required(url, "url");
                Required(xpath, "xpath");

                // No mode means "text", the wizard's default.
                mode = string.IsNullOrEmpty(mode) ? "text" : mode;

                result = Adjust<object>(await _XPathOnUrl(url, xpath, namespaces, HttpSettings.Parse(settingsText), mode, linkedTokenSource.Token));
            }
            catch (Exception ex)
            {
                result = ErrorManager.Instance.HandleError(
                    "XPathOnUrl", ex, null, true, new { url = url, xpath = xpath, namespaces = namespaces, settings = settingsText, mode = mode });
            }
            finally
            {
                linkedTokenSource?.Dispose();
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

            Tracker.Track("XPath On URL", maxEvents: 1);

            // Swaps rows and columns, so a 1×3 array of texts spills as 3 rows by 1 column.
            return ArrayUtils.Transpose<object>(innerTexts);
        }

        /// <summary>
        /// The GetTextOnUrl wizard's worker: the body of the page as one cell.
        /// </summary>
        public static async Task<object[,]> _GetTextOnUrl(string url, HttpSettings settings, CancellationToken token)
        {
            var fetchResult = await SeoToolsFetcher.FetchAsync(url, null, settings, null, token, false, false);

            return new object[,] { { fetchResult.Body ?? string.Empty } };
        }
    }
}
