using System;
using System.Linq;
using System.Text;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Management;
using System.ServiceModel;
using System.Net.Http;
using System.Data;
using System.Data.SqlClient;
using System.Security.Principal;
using System.Security.Permissions;
using System.Runtime;
using System.Xml.Xsl;
using System.Xml.XPath;
using ExcelDna.Integration;
using SeoTools.Analysis;
using Microsoft.Win32;
using SeoTools.UI.TaskPaneWizard;
using CsQuery;
using HtmlAgilityPack;

#pragma warning disable CS1591, CS0612, CS3021

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        [ExcelFunction(Description = "Returns the keyword density of a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnTextDensity(string url, int numberOfKeywordPhrases = 1, int minimumKeywordPhraseSize = 3, int maximumKeywordPhraseSize = 3, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                Required(url, "url");
                numberOfKeywordPhrases = Math.Max(1, numberOfKeywordPhrases);
                // A minimum below 1 resets to the default of 3 instead of clamping to 1 like the
                // other two. Nothing forces the maximum to be at least the minimum.
                minimumKeywordPhraseSize = (minimumKeywordPhraseSize < 1) ? 3 : minimumKeywordPhraseSize;
                maximumKeywordPhraseSize = Math.Max(1, maximumKeywordPhraseSize);
                Tracking.Tracker.Track("AlnTextDensity");
                // Only the caller's token is passed here, so the add-in-wide token does not cancel
                // this fetch.
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, cancellationToken);
                return TaskPaneWizardUtils.ConvertToObjectArray(HtmlTextAnalysis.KeywordDensity(fetchResult.HtmlDocument, numberOfKeywordPhrases, minimumKeywordPhraseSize, maximumKeywordPhraseSize), null, false);
            }
            catch (Exception e)
            {
                // Errors come back as the function's result instead of propagating, with the
                // arguments passed along to the handler.
                return ErrorManager.Instance.HandleError("AlnTextDensity", e, @params: new { url, numberOfKeywordPhrases, minimumKeywordPhraseSize, maximumKeywordPhraseSize });
            }
        }

        [ExcelFunction(Description = "Returns the number of links on a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnLinkCount(string url, string type = "", bool includeNoFollow = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            CancellationTokenSource cts = null;
            try
            {
                Tracking.Tracker.Track("AlnLinkCount");
                // The linked source lets either the caller's token or the add-in-wide token cancel
                // the fetch.
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, null, null, null, cts.Token);
                // A null type throws here and ends up in the error handler. Any value other than
                // "internal" or "external", including empty, counts all links.
                type = type.ToLower().Trim();

                int linkCount;
                if(type.Equals("internal"))
                {
                    // Internal and external are judged against fetchResult.Url, not the url
                    // argument.
                    linkCount = HtmlAnalysis.LinkCountInternal(fetchResult.HtmlDocument, fetchResult.Url, includeNoFollow);
                }
                else if (type.Equals("external"))
                {
                    linkCount = HtmlAnalysis.LinkCountExternal(fetchResult.HtmlDocument, fetchResult.Url, includeNoFollow);
                }
                else
                {
                    linkCount = HtmlAnalysis.LinkCount(fetchResult.HtmlDocument, includeNoFollow);
                }
                return linkCount;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("AlnLinkCount", e, @params: new { url, type, includeNoFollow });
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the ratio of text to code on a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnHtmlTextRatio(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, cts.Token);
                // Sizes are counted in bytes under the page's own encoding, so multi-byte
                // characters count per byte. Text size is measured with the same encoding, which
                // keeps the subtraction consistent.
                var length = fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
                var textLength = (int)HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);
                Tracking.Tracker.Track("AlnHtmlTextRatio");
                // The ratio is text to markup, not text to whole page. For example, a 10000-byte
                // body with 2500 text bytes gives 2500 / 7500 ≈ 0.333. When no markup bytes
                // remain, the double division yields Infinity (NaN for an empty page) instead of
                // throwing.
                var ratioHtmlText = ((double)textLength) / (length - textLength);
                return ratioHtmlText;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("AlnHtmlTextRatio", e, @params: new { url });
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the size of the text on a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnHtmlTextSize(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, cts.Token);
                Tracking.Tracker.Track("AlnHtmlTextSize");
                return fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("AlnHtmlTextSize", e, @params: new { url });
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the encoding of a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnEncoding(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, cts.Token);
                Tracking.Tracker.Track("AlnEncoding");
                // Returns the encoding's web name, such as "utf-8".
                return fetchResult.Encoding.WebName;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("AlnEncoding", e, @params: new { url });
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = "Returns the size of the code minus the size of the text on a page", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> AlnHtmlTextSizeDifference(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, ApplicationLevelUdfCancellationTokenSource.Token);
                Required(url, "url");
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, cts.Token);
                var length = fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
                var textLength = (int)HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);
                Tracking.Tracker.Track("AlnHtmlTextSizeDifference");
                // Markup bytes are all bytes minus text bytes, the same denominator the ratio
                // uses. For example, 10000 - 2500 = 7500.
                return length - textLength;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("AlnHtmlTextSizeDifference", e, @params: new { url });
            }
            finally
            {
                cts?.Dispose();
            }
        }
    }
}
