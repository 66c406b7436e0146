using ExcelDna.Integration;
using HtmlAgilityPack;
using SeoTools.Connectors;
using SeoTools.ExecutionHandlers;
using SeoTools.Store;
using SeoTools.Tracking;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        /// <summary>
        /// =Connector("Suite.Connector", …): runs an installed connector with up to 21 arguments.
        /// Free here because TaskRunAsync makes the licence check itself for every connector
        /// that is not sponsored.
        /// </summary>
        [Free]
        [ExcelFunction(Name = "Connector", Description = "Runs an installed connector", Category = "SeoTools")]
        public static Task<object> Connector(string ConnectorName, object Argument1, object Argument2, object Argument3, object Argument4, object Argument5, object Argument6, object Argument7, object Argument8, object Argument9, object Argument10, object Argument11, object Argument12, object Argument13, object Argument14, object Argument15, object Argument16, object Argument17, object Argument18, object Argument19, object Argument20, object Argument21, CancellationToken CancellationToken)
        {
            return TaskRunAsync(ConnectorName, Argument1, Argument2, Argument3, Argument4, Argument5, Argument6, Argument7, Argument8, Argument9, Argument10, Argument11, Argument12, Argument13, Argument14, Argument15, Argument16, Argument17, Argument18, Argument19, Argument20, Argument21, CancellationToken);
        }

        private static async Task<object> TaskRunAsync(string ConnectorName, object Argument1, object Argument2, object Argument3, object Argument4, object Argument5, object Argument6, object Argument7, object Argument8, object Argument9, object Argument10, object Argument11, object Argument12, object Argument13, object Argument14, object Argument15, object Argument16, object Argument17, object Argument18, object Argument19, object Argument20, object Argument21, CancellationToken CancellationToken)
        {
            object result = string.Empty;

            try
            {
                // Linking the tokens lets either the cell's own cancellation or the client-wide
                // cancellation stop the fetch.
                CancellationTokenSource cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken,
                    ApplicationLevelUdfCancellationTokenSource.Token);

                Required(ConnectorName, nameof(ConnectorName));

                // All 21 slots are always passed, normalized, in position order; the connector
                // decides which ones it uses.
                var results = new List<object>
                    {
                        Argument1,
                        Argument2,
                        Argument3,
                        Argument4,
                        Argument5,
                        Argument6,
                        Argument7,
                        Argument8,
                        Argument9,
                        Argument10,
                        Argument11,
                        Argument12,
                        Argument13,
                        Argument14,
                        Argument15,
                        Argument16,
                        Argument17,
                        Argument18,
                        Argument19,
                        Argument20,
                        Argument21
                    }.Select(AdjustArg).ToArray();

                var connector = ConnectorManager.Instance.Value.GetInitializedConnector(ConnectorName);
                if(connector == null)
                {
                    throw new ArgumentException("Requested connector not installed");
                }

                // Failing the licence, settings or sign-in checks yields a blank cell rather than
                // an error value.
                if (connector.RequirePro && !StoreManager.RequireRegistration(SeoToolsConfig.STORE_FEATURE_CONNECTORS, ConnectorName))
                {
                    return string.Empty;
                }

                results = connector.ValidateArgs(results);

                if (connector.Suite.ValidateSettings() == false)
                {
                    return string.Empty;
                }

                PageCursor cursor = connector.Paging != null ? connector.Paging.GetPageCursor() : null;

                if (!await connector.Suite.Authenticate(cancellationSource))
                {
                    return string.Empty;
                }

                var resultGrids = new List<ResultCell[,]>();

                // This runs at least once, so connectors without paging make exactly one call. A
                // null result stops paging, and empty pages are dropped before merging.
                do
                {
                    var queryResult = await connector.GetResult(results, false, cursor, null, cancellationSource.Token);

                    if (queryResult == null)
                    {
                        break;
                    }

                    if (queryResult.Length > 0)
                    {
                        resultGrids.Add(queryResult);
                    }
                }
                while (cursor != null && cursor.IncrPage());

                cancellationSource = null;

                var excelResult = TaskPaneWizardUtils.ConvertToObjectArray(resultGrids, null, false);

                result = Adjust(excelResult);
            }
            catch (CancelledException)
            {
                // Cancellation also leaves a blank cell instead of an error.
                return string.Empty;
            }
            catch (Exception ex)
            {
                // The raw arguments are passed along as context for the error report.
                result = ErrorManager.Instance.HandleError(nameof(TaskRunAsync), ex, null, true, new { Argument1, Argument2, Argument3, Argument4, Argument5, Argument6, Argument7, Argument8, Argument9, Argument10, Argument11, Argument12, Argument13, Argument14, Argument15, Argument16, Argument17, Argument18, Argument19, Argument20, Argument21 });
            }

            return result;
        }

        [ExcelFunction(Name = "CheckBacklink", Description = "Checks whether the page links to the base URL, with anchor text matching the pattern", Category = "SeoTools", IsMacroType = true)]
        public static async Task<object> CheckBacklinkAsync(string url, string baseUrl, string urlPattern, bool IsVerbose, CancellationToken CancellationToken)
        {
            object result;

            CancellationTokenSource cancellationSource = null;
            try
            {
                cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(CancellationToken,
                    ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, nameof(url));
                Required(baseUrl, nameof(baseUrl));

                Regex urlPatternRegex = null;

                SeoToolsFetcher.FetchResult fetchResult = await SeoToolsFetcher.FetchAsync(url, null, null, null, cancellationSource.Token, false, false);

                // A page that cannot be parsed returns an error string, and usage is not tracked.
                if (fetchResult.HtmlDocument?.DocumentNode == null)
                {
                    return "#ERROR: Page could not be loaded";
                }

                HtmlNode rootNode = fetchResult.HtmlDocument.DocumentNode;
                url = url.Trim();

                bool hasPattern = !string.IsNullOrEmpty(urlPattern);
                if (hasPattern)
                {
                    urlPatternRegex = StringUtils.WildcardToRegex(urlPattern.Trim(), RegexOptions.IgnoreCase);
                }

                baseUrl = StringUtils.EatRight(baseUrl.Trim(), '/');
                Regex baseUrlRegex = StringUtils.WildcardToRegex(baseUrl, RegexOptions.IgnoreCase);

                HtmlNodeCollection links = rootNode.SelectNodes("//a");

                HtmlNode foundLink = null;
                string anchorText = null;

                if (links != null)
                {
                    foreach (HtmlNode link in links)
                    {
                        if (link.Attributes["href"] == null)
                        {
                            continue;
                        }

                        // Trailing slashes are stripped from both the href and the base URL, so
                        // "site.com/" and "site.com" compare equal.
                        string href = StringUtils.EatRight(link.Attributes["href"].Value.Trim(), '/');
                        string text = null;

                        if (hasPattern)
                        {
                            // Anchor text is read only when a pattern is given; otherwise it stays
                            // null and is never tested.
                            text = link.GetInnerText();
                        }

                        if (!baseUrlRegex.IsMatch(href))
                        {
                            continue;
                        }

                        // The first link whose href matches the base URL is kept as a fallback. A
                        // later link whose anchor text matches the pattern replaces it and ends
                        // the search, so a mismatch is reported only when no matching link has
                        // matching text.
                        if (foundLink == null)
                        {
                            foundLink = link;
                            anchorText = text;
                        }

                        if (hasPattern && urlPatternRegex.IsMatch(text))
                        {
                            foundLink = link;
                            anchorText = text;
                            break;
                        }
                    }
                }

                Tracker.Track("CheckBacklink", maxEvents: 1);

                if (foundLink == null)
                {
                    result = "Link not found";
                }
                else if (hasPattern && !urlPatternRegex.IsMatch(anchorText))
                {
                    // The quoted text comes from the first link that matched the base URL.
                    result = "Anchor text mismatch: \"" + anchorText + "\"";
                }
                else if (IsVerbose && foundLink.Attributes["rel"] != null && foundLink.Attributes["rel"].Value.ToLower().Contains("nofollow"))
                {
                    result = "Link found (nofollow)";
                }
                else
                {
                    result = "Link found";
                }
            }
            catch (Exception ex)
            {
                result = "#ERROR: " + ex.Message;
            }
            finally
            {
                cancellationSource?.Dispose();
            }

            return result;
        }
    }
}
