using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SeoTools.Spider
{
    #region Using Directives

    using SeoTools.Spider.Columns;
    using SeoTools.Store;
    using SeoTools.Tracking;
    using SeoTools.UI.WPF.Controllers;
    using SeoTools.Utils;

    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using HtmlAgilityPack;
    #endregion

    /// <summary>
    /// Crawls pages from a shared queue. visitedUrls holds every URL ever queued, not only fetched
    /// ones, so its Count serves both as the found total and as the page limit.
    /// </summary>
    public class Spider
    {
        private const int MaxConcurrentTasks = 2;

        private static readonly string[] SupportedMimeTypes = new string[] { "application/xhtml+xml", "application/html+xml", "application/xml+html", "application/x-www-form-urlencoded", "text/html" };

        private readonly ISpiderSettings settings;

        private readonly ConcurrentQueue<SpiderFood> foodQueue;

        /// <summary>
        /// The byte value is unused. Only the keys matter.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> visitedUrls;

        private SpiderOutput output;

        /// <summary>
        /// Null means no page limit. Only Spider mode sets one.
        /// </summary>
        private int? maxPages;

        private int? maxDepth;

        /// <summary>
        /// When true, every page is fetched before its columns are computed.
        /// </summary>
        private bool needsFetch;

        public Spider(ISpiderSettings settings)
        {
            this.settings = settings;
            this.foodQueue = new ConcurrentQueue<SpiderFood>();
            this.visitedUrls = new ConcurrentDictionary<string, byte>();
        }

        public void Run()
        {
            try
            {
                if (!StoreManager.RequireRegistration(SeoToolsConfig.SecondaryFeature, null))
                {
                    return;
                }
                this.output = new SpiderOutput(this.settings.ReportName);
                if (this.settings.CurrentMode != SpiderMode.Spider)
                {
                    this.maxPages = default(int?);
                }
                else
                {
                    this.maxPages = this.settings.SearchTotal;
                }
                // In List and Workbook modes depth 0 stops all link following, so only the given
                // URLs are processed.
                this.maxDepth = (this.settings.CurrentMode == SpiderMode.Spider) ? this.settings.SearchDepth : new int?(0);
                this.needsFetch = this.settings.SelectedColumns.Any((IColumn c) => c.NeedsFetchToCalculate());
                // The header is written before any page task starts, so it precedes all rows.
                this.output.WriteHeader(this.settings.SelectedColumns.ToArray());
                this.FillQueue();
                CancellationTokenSource cancellationTokenSource = Spider.CreateCancellationSource();
                UIProgressController<SpiderProgress> uIProgressController = new UIProgressController<SpiderProgress>(this.CrawlAsync, (Exception ex) =>
                {
                    if (ex != null)
                    {
                        Exception innerMostException = ExceptionUtils.GetInnerMostException(ex);
                        if (ex is OperationCanceledException)
                        {
                            // Cancellation stops the crawl without an error report.
                            cancellationTokenSource.Cancel();
                        }
                        else
                        {
                            ErrorManager.ReportException(ex, false, false, null, null);
                            SeoToolsUtils.dzz("Error in Spider.Run", "General Error", innerMostException, null, false);
                        }
                    }
                    return Task.CompletedTask;
                });
                uIProgressController.Start(Spider.GetToken(cancellationTokenSource));
                Tracker.Track("spider", null, 1);
            }
            catch (Exception ex2)
            {
                ErrorManager.ReportException(ex2, false, false, null, null);
                SeoToolsUtils.dzz("Unexpected error in Spider.Run?", "General Error", ex2, null, false);
            }
            finally
            {
                // The cursor is reset even when registration fails or an error is caught.
                Spider.SetCursor(Spider.GetDefaultCursor());
            }
        }

        private async Task ProcessFoodAsync(SpiderFood food, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            SeoToolsFetcher.FetchResult result = null;
            Exception error = null;
            // The fallback is a clone so that setting the MIME list below never changes the global
            // settings. A supplied HttpSettings instance is changed in place.
            HttpSettings httpSettings = this.settings.HttpSettings ?? SeoToolsSettings.Instance.GlobalHttpSettings.Clone();
            // A response with any other MIME type makes the fetch throw, so the page gets an error
            // row and its links are not followed.
            httpSettings.ThrowIfMimeTypeNotSupported = Spider.SupportedMimeTypes;
            if (this.needsFetch)
            {
                try
                {
                    result = await SeoToolsFetcher.FetchAsync(food.Url.AbsoluteUri, false, httpSettings, null, cancellationToken, false, true).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    // The exception is kept and passed to the columns so the page still gets a
                    // row.
                    error = exception;
                }
            }
            if (result != null)
            {
                food.Cache[food.Url.AbsoluteUri] = result;
                // The fetched result is cached before this check so columns could reuse it.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
            }
            IList<ColumnResult> columnResults = await this.CalculateColumnsAsync(food, result, error, cancellationToken);
            // A row is written even for a failed page. After a failure no links are extracted.
            this.output.Write(columnResults, cancellationToken);
            if (error != null)
            {
                return;
            }
            // visitedUrls.Count includes queued pages, so extraction stops once the found total
            // reaches the limit.
            if (!this.maxPages.HasValue || this.visitedUrls.Count < this.maxPages.Value)
            {
                // Level must be below maxDepth to extract links. With maxDepth 2, pages at levels
                // 0 and 1 add children, so pages down to level 2 are processed.
                if (!this.maxDepth.HasValue || food.Level < this.maxDepth.Value)
                {
                    // Without fetch-dependent columns, a page is fetched only here, when its links
                    // are needed. A failed fetch ends the page quietly. A TaskCanceledException
                    // propagates, so the task ends canceled rather than faulted.
                    if (!this.needsFetch)
                    {
                        try
                        {
                            result = await SeoToolsFetcher.FetchAsync(food.Url.AbsoluteUri, false, httpSettings, null, cancellationToken, false, true).ConfigureAwait(false);
                        }
                        catch (Exception exception) when (!(exception is TaskCanceledException))
                        {
                            return;
                        }
                    }
                    this.ExtractLinks(food, result, cancellationToken);
                }
            }
        }

        private void ExtractLinks(SpiderFood source, SeoToolsFetcher.FetchResult result, CancellationToken cancellationToken)
        {
            // A usable base href overrides the page address for resolving relative links. When it
            // is null, source.Url is used.
            Uri uri = Spider.GetBaseUri(result);
            HtmlNodeCollection htmlNodeCollection = Spider.SelectNodes(Spider.GetDocumentNode(result.HtmlDocument), "//a[@href]");
            if (htmlNodeCollection == null)
            {
                return;
            }
            foreach (HtmlNode node in htmlNodeCollection)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                string href = node.Attributes["href"]?.Value.Trim();
                if (string.IsNullOrEmpty(href))
                {
                    continue;
                }
                bool isInternal;
                SpiderFood food = new SpiderFood
                {
                    Level = source.Level + 1,
                    DiscoveredOn = source.Url,
                    Type = SpiderFoodType.Link,
                    Url = UriUtils.ParseUrl(href, uri ?? source.Url, true, out isInternal),
                    IsInternal = isInternal
                };
                if (food.Url == null)
                {
                    continue;
                }
                if (node.Attributes["unreadable"] != null)
                {
                    food.Rel = node.Attributes["unreadable"].Value;
                }
                food.AnchorText = HtmlDocumentUtils.GetInnerText(node, "unreadable", null);
                if (!isInternal && this.settings.IgnoreExternalLinks)
                {
                    continue;
                }
                // An empty include list lets every URL through. Otherwise the URL must match at
                // least one include filter, and any exclude match drops it.
                if (this.settings.IncludeFilters != null && this.settings.IncludeFilters.Any() && !this.settings.IncludeFilters.Any(f => f.IsMatch(food.Url.AbsoluteUri)))
                {
                    continue;
                }
                if (this.settings.ExcludeFilters != null && this.settings.ExcludeFilters.Any(f => f.IsMatch(food.Url.AbsoluteUri)))
                {
                    continue;
                }
                // The lock makes the limit check and the check-then-add one step across concurrent
                // tasks. Reaching the limit drops the remaining links on this page.
                lock (this.visitedUrls)
                {
                    if (this.maxPages.HasValue && this.visitedUrls.Count >= this.maxPages.Value)
                    {
                        return;
                    }
                    // Keys are AbsoluteUri, which keeps the fragment, so page#a and page#b count
                    // as two entries.
                    if (!this.visitedUrls.ContainsKey(food.Url.AbsoluteUri))
                    {
                        this.visitedUrls.TryAdd(food.Url.AbsoluteUri, 0);
                        this.foodQueue.Enqueue(food);
                    }
                }
            }
        }

        private static Uri GetBaseUri(SeoToolsFetcher.FetchResult result)
        {
            Uri baseUri = null;
            HtmlNodeCollection baseNodes = Spider.SelectNodes(Spider.GetDocumentNode(result.HtmlDocument), "/html/head/base");
            HtmlNode baseNode = baseNodes?.FirstOrDefault();
            HtmlAttribute hrefAttribute = (baseNode == null) ? null : Spider.GetAttribute(Spider.GetAttributes(baseNode), "href");
            string innerText = (hrefAttribute == null) ? null : Spider.GetAttributeValue(hrefAttribute);
            // An empty value or the literal "#text" is ignored. A relative base href fails the
            // absolute parse and leaves baseUri null.
            if (!Spider.IsEmptyText(innerText) && Spider.IsDifferentText(innerText, "#text"))
            {
                Spider.TryCreateUri(innerText, UriKind.Absolute, ref baseUri);
            }
            return baseUri;
        }

        /// <summary>
        /// queueCount includes in-flight tasks. Example: 10 found and 4 waiting gives 6 processed
        /// and 60%. With nothing found the percentage is NaN.
        /// </summary>
        private ProgressWithStats<SpiderProgress> CreateProgress(int queueCount, int level)
        {
            int count = this.visitedUrls.Count;
            return new ProgressWithStats<SpiderProgress>
            {
                Stats = new SpiderProgress
                {
                    Found = count,
                    Queue = queueCount,
                    Processed = count - queueCount,
                    Memory = (SeoToolsSettings.Instance.DebugMode ? SeoToolsUtils.eaw() : null),
                    Depth = level
                },
                Percentage = (double)(count - queueCount) / (double)count * 100.0
            };
        }

        private async Task<IList<ColumnResult>> CalculateColumnsAsync(SpiderFood food, SeoToolsFetcher.FetchResult result, Exception exception, CancellationToken cancellationToken)
        {
            // Columns are computed concurrently. Task.WhenAll keeps the SelectedColumns order, so
            // cells line up with the header.
            return await Task.WhenAll(this.settings.SelectedColumns.Select(column => Spider.CalculateColumnAsync(column, food, result, exception, cancellationToken)));
        }

        /// <summary>
        /// Cancellation yields an empty result or propagates. Any other column failure becomes an
        /// error cell carrying the message, so one column cannot sink the row.
        /// </summary>
        private static async Task<ColumnResult> CalculateColumnAsync(IColumn column, SpiderFood food, SeoToolsFetcher.FetchResult result, Exception exception, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new ColumnResult();
            }
            try
            {
                return await column.Calculate(food, result, exception, cancellationToken);
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                ErrorManager.ReportException(ex, false, false, null, null);
                return new ColumnResult(new CellResult
                {
                    Value = SeoToolsConfig.ERROR_EXCEPTION,
                    Comment = ex.Message
                });
            }
        }

        /// <summary>
        /// Seeds are marked visited so that links pointing back to them are not queued again.
        /// </summary>
        private void FillQueue()
        {
            IEnumerable<SpiderFood> enumerable;
            if (this.settings.CurrentMode == SpiderMode.Spider)
            {
                enumerable = this.GetRootFood();
            }
            else if (this.settings.CurrentMode == SpiderMode.List)
            {
                enumerable = this.ReadListFood();
            }
            else if (this.settings.CurrentMode == SpiderMode.Workbook)
            {
                enumerable = this.ReadWorkbookFood();
            }
            else
            {
                enumerable = Enumerable.Empty<SpiderFood>();
            }
            foreach (SpiderFood current in enumerable)
            {
                this.foodQueue.Enqueue(current);
                this.visitedUrls.TryAdd(Spider.GetAbsoluteUrl(current.Url), 0);
            }
        }

        private IEnumerable<SpiderFood> GetRootFood()
        {
            Uri url = null;
            Spider.TryCreateUri(Spider.TrimText(this.settings.Url), UriKind.Absolute, ref url);
            return new SpiderFood[]
            {
                new SpiderFood
                {
                    Level = 0,
                    Url = url,
                    IsInternal = true,
                    Type = SpiderFoodType.Root
                }
            };
        }

        private IEnumerable<SpiderFood> ReadListFood()
        {
            string[] lines = File.ReadAllLines(this.settings.ListPath);
            for (int index = 0; index < lines.Length; index++)
            {
                string text = lines[index].Trim();
                Uri uri;
                // Items are produced lazily and FillQueue adds each one to visitedUrls before
                // asking for the next, so this check drops repeated lines in the list file.
                if (!string.IsNullOrEmpty(text) && Uri.TryCreate(text, UriKind.Absolute, out uri) && !this.visitedUrls.ContainsKey(uri.AbsoluteUri))
                {
                    yield return new SpiderFood
                    {
                        Level = 0,
                        Url = uri,
                        IsInternal = true,
                        Type = SpiderFoodType.Link
                    };
                }
            }
        }

        private IEnumerable<SpiderFood> ReadWorkbookFood()
        {
            Microsoft.Office.Interop.Excel.Range range = SeoToolsFunctions.ExcelApplication.Range[this.settings.WorkbookAddress, Type.Missing];
            Array values;
            // A single-cell range returns a scalar, not an array. It is wrapped in a 1-based 1×1
            // array to match the multi-cell shape.
            if (range.Count > 1)
            {
                values = (Array)range.Cells.get_Value(Type.Missing);
            }
            else
            {
                values = Array.CreateInstance(typeof(string), new int[] { 1, 1 }, new int[] { 1, 1 });
                values.SetValue(range.Cells.get_Value(Type.Missing), 1, 1);
            }
            // Excel arrays are 1-based, so the upper bound equals the count. For A1:B3 the bounds
            // are 3 and 2, and cells are read row by row.
            for (int row = 0; row < values.GetUpperBound(0); row++)
            {
                for (int column = 0; column < values.GetUpperBound(1); column++)
                {
                    object value = values.GetValue(row + 1, column + 1);
                    Uri uri;
                    if (value != null && Uri.TryCreate(value.ToString().Trim(), UriKind.Absolute, out uri))
                    {
                        yield return new SpiderFood
                        {
                            Level = 0,
                            Url = uri,
                            IsInternal = true,
                            Type = SpiderFoodType.Link
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a few pages in flight and waits for any one to finish. A page enqueues its links
        /// before its task completes, so the loop ends only when the queue is empty and nothing is
        /// running.
        /// </summary>
        private async Task CrawlAsync(CancellationToken cancellationToken, IProgress<ProgressWithStats<SpiderProgress>> progress)
        {
            HashSet<Task> tasks = new HashSet<Task>();
            int maxLevel = 0;
            do
            {
                List<SpiderFood> batch = new List<SpiderFood>();
                while (tasks.Count + batch.Count < Spider.MaxConcurrentTasks && this.foodQueue.TryDequeue(out SpiderFood item))
                {
                    batch.Add(item);
                }
                tasks.AddRange(batch.Select(food => this.ProcessFoodAsync(food, cancellationToken)));
                if (batch.Any())
                {
                    // This is the deepest level started so far, reported as Depth.
                    maxLevel = Math.Max(maxLevel, batch.Max(food => food.Level));
                }
                if (tasks.Count > 0)
                {
                    Task task = await Task.WhenAny(tasks);
                    if (task.Exception != null)
                    {
                        // This rethrows the AggregateException to the Run error handler, which
                        // unwraps it for the message.
                        throw task.Exception;
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    tasks.Remove(task);
                    ProgressWithStats<SpiderProgress> value;
                    // The lock keeps Count consistent with concurrent additions in ExtractLinks.
                    lock (this.visitedUrls)
                    {
                        value = this.CreateProgress(this.foodQueue.Count + tasks.Count, maxLevel);
                    }
                    progress.Report(value);
                }
            }
            while (!this.foodQueue.IsEmpty || tasks.Any());
        }

        internal static CancellationTokenSource CreateCancellationSource()
        {
            return new CancellationTokenSource();
        }

        internal static CancellationToken GetToken(CancellationTokenSource source)
        {
            return source.Token;
        }

        internal static Cursor GetDefaultCursor()
        {
            return Cursors.Default;
        }

        internal static void SetCursor(Cursor cursor)
        {
            Cursor.Current = cursor;
        }

        internal static HtmlNode GetDocumentNode(HtmlAgilityPack.HtmlDocument document)
        {
            return document.DocumentNode;
        }

        internal static HtmlNodeCollection SelectNodes(HtmlNode node, string xpath)
        {
            return node.SelectNodes(xpath);
        }

        internal static HtmlAttributeCollection GetAttributes(HtmlNode node)
        {
            return node.Attributes;
        }

        internal static HtmlAttribute GetAttribute(HtmlAttributeCollection attributes, string name)
        {
            return attributes[name];
        }

        internal static string GetAttributeValue(HtmlAttribute attribute)
        {
            return attribute.Value;
        }

        internal static bool IsEmptyText(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        internal static bool IsDifferentText(string first, string second)
        {
            return first != second;
        }

        internal static Uri CreateUri(string text, UriKind kind)
        {
            return new Uri(text, kind);
        }

        internal static string GetAbsoluteUrl(Uri uri)
        {
            return uri.AbsoluteUri;
        }

        internal static bool MoveNextItem(IEnumerator enumerator)
        {
            return enumerator.MoveNext();
        }

        internal static void DisposeItem(IDisposable disposable)
        {
            disposable.Dispose();
        }

        internal static string TrimText(string text)
        {
            return text.Trim();
        }

        /// <summary>
        /// On failure the ref argument becomes null, because Uri.TryCreate always assigns its out
        /// parameter.
        /// </summary>
        internal static bool TryCreateUri(string text, UriKind kind, ref Uri uri)
        {
            return Uri.TryCreate(text, kind, out uri);
        }
    }
}
