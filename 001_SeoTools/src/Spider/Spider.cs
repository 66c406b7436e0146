/*
 * Crawls pages starting from a seed URL, a text file of URLs, or worksheet cells, and writes one
 * report row per page. Run seeds a shared queue and a seen-URL set, writes the header, then starts
 * a loop that keeps a few ProcessFood tasks in flight and reports progress after each one
 * finishes. ProcessFood fetches the page if needed, calculates every selected column through
 * FetchColumns, writes the row, and then, within the count and depth limits, calls GetNewFood.
 * GetNewFood feeds filtered, unseen links back into the queue. Cancellation is checked at each
 * stage so that no partial row is written.
 */
using HtmlAgilityPack;
using SeoTools.Spider.Columns;
using SeoTools.Store;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;

namespace SeoTools.Spider
{
    public class Spider
    {
        #region "Fields"

        /// <summary>
        /// Read throughout the crawl: mode, limits, filters, selected columns and HTTP settings.
        /// </summary>
        private readonly ISpiderSettings _spiderSettings;
        /// <summary>
        /// Work still to be processed; worker tasks add to it through GetNewFood while the loop in
        /// Run takes from it.
        /// </summary>
        private readonly ConcurrentQueue<SpiderFood> _queue;
        /// <summary>
        /// Used as a set of every absolute URI ever queued, so a page is queued at most once; the
        /// byte value is ignored.
        /// </summary>
        private readonly ConcurrentDictionary<string, byte> _found;
        private SpiderOutput _output;
        private const int MaxParallelProcessing = 2;

        private static readonly string[] SupportedMimeTypes = new[] { "text/*", "application/json", "application/xhtml+xml", "application/xml", "application/rss+xml" };

        /// <summary>
        /// A null _searchTotal means no limit on the number of URLs found; _searchDepth is the
        /// deepest level whose links are still followed.
        /// </summary>
        private int? _searchTotal, _searchDepth;
        /// <summary>
        /// True when at least one selected column needs the page content, so every page is fetched
        /// before its columns are calculated.
        /// </summary>
        private bool _fetchNeeded;

        #endregion
        #region "Constructors"

        public Spider(ISpiderSettings spiderSettings)
        {
            _spiderSettings = spiderSettings;

            _queue = new ConcurrentQueue<SpiderFood>();
            _found = new ConcurrentDictionary<string, byte>();
        }

        #endregion
        #region "Public Methods"

        public void Run()
        {
            try
            {
                if (!StoreManager.RequireRegistration(SeoToolsConfig.STORE_FEATURE_DEFAULT))
                    return;

                Prepare();

                var cancelSource = new CancellationTokenSource();
                var controller = new UIProgressController<SpiderProgress>(
                    Crawl,
                    exception =>
                    {
                        if (exception != null)
                        {
                            var innerException = exception.GetInnerMostException();
                            // Cancellation is not an error; any other failure cancels the shared
                            // token so the remaining tasks stop, then it is reported.
                            if (!(exception is OperationCanceledException))
                            {
                                cancelSource.Cancel();
                                ErrorManager.ReportException(exception);
                                SeoToolsUtils.Error(nameof(Spider), "Failed.", innerException);
                            }
                        }
                        return Task.CompletedTask;
                    }
                );

                controller.Start(cancelSource.Token);

                Tracking.Tracker.SpiderStarted(_spiderSettings.SelectedColumns.Select(c => c.Name).ToArray());
            }
            catch (Exception ex)
            {
                ErrorManager.ReportException(ex);
                SeoToolsUtils.Error(nameof(Spider), "Failed.", ex);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        #endregion
        #region "Internal Methods"

        /// <summary>
        /// What Run does after the licence check and before the progress window: the output sheet,
        /// the limits of the mode, the header row and the first items of the queue.
        /// </summary>
        internal void Prepare()
        {
            _output = new SpiderOutput(_spiderSettings.ReportName);

            // Outside Spider mode there is no count limit and the depth is 0; seed items are
            // level 0, and 0 < 0 is false, so their links are never followed.
            _searchTotal = _spiderSettings.CurrentMode == SpiderMode.Spider ? _spiderSettings.SearchTotal : (int?)null;
            _searchDepth = _spiderSettings.CurrentMode == SpiderMode.Spider ? _spiderSettings.SearchDepth : 0;

            _fetchNeeded = _spiderSettings.SelectedColumns.Any(e => e.NeedsFetchToCalculate());

            // The header uses the same column order that FetchColumns returns, so cells line
            // up with their headings.
            _output.WriteHeader(_spiderSettings.SelectedColumns.ToArray());

            AddInitialFood();
        }

        /// <summary>
        /// The crawl the progress window runs: keeps a few ProcessFood tasks in flight until the
        /// queue is empty, and reports progress after each one finishes.
        /// </summary>
        internal async Task Crawl(CancellationToken cancelToken, IProgress<ProgressWithStats<SpiderProgress>> progress)
        {
            var tasks = new HashSet<Task>();
            var maxDepth = 0;

            do
            {
                var pending = new List<SpiderFood>();
                // Fills pending from the queue only while the number in flight plus
                // the number pending stays within MaxParallelProcessing.
                while ((tasks.Count + pending.Count) < MaxParallelProcessing && _queue.TryDequeue(out var food))
                    pending.Add(food);

                tasks.AddRange(pending.Select(food => ProcessFood(food, cancelToken)));

                // maxDepth tracks the deepest level taken from the queue so far; it is
                // shown as Depth in the progress stats.
                if (pending.Any())
                    maxDepth = Math.Max(maxDepth, pending.Max(food => food.Level));

                if (tasks.Count > 0)
                {
                    // Wait for one to finish.
                    var task = await Task.WhenAny(tasks);

                    // observe exceptions...
                    if (task.Exception != null)
                        throw task.Exception;

                    // Only checked after a task completes; the thrown
                    // OperationCanceledException ends the loop and is ignored by the
                    // error handler below.
                    cancelToken.ThrowIfCancellationRequested();

                    // remove it from the set.
                    tasks.Remove(task);

                    ProgressWithStats<SpiderProgress> prog;
                    // Taken under the same lock GetNewFood uses, so the found count is
                    // not read while a link is being added.
                    lock (_found)
                        prog = GetProgress(_queue.Count + tasks.Count, maxDepth);

                    // report results
                    progress.Report(prog);
                }
            } while (tasks.Any() || !_queue.IsEmpty);
        }

        #endregion
        #region "Private Methods"

        private async Task ProcessFood(SpiderFood food, CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
                return;

            SeoToolsFetcher.FetchResult fetchResult = null;
            Exception fetchException = null;

            var httpSettings = _spiderSettings.HttpSettings ?? SeoToolsSettings.Instance.GlobalHttpSettings.Clone();
            // Pages of other MIME types make the fetch throw, so they are recorded as failed
            // fetches.
            httpSettings.ThrowIfMimeTypeNotSupported = SupportedMimeTypes;

            if (_fetchNeeded)
            {
                try
                {
                    fetchResult = await SeoToolsFetcher.FetchAsync(food.Url.AbsoluteUri, false, httpSettings, contract: null, ct: cancelToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    fetchException = ex;
                }
            }

            if (fetchResult != null)
            {
                // The fetch result is stored in the item's Cache under its own absolute URI before
                // the columns are calculated.
                food.Cache[food.Url.AbsoluteUri] = fetchResult;
            }

            var result = await FetchColumns(food, fetchResult, fetchException, cancelToken);

            if (cancelToken.IsCancellationRequested)
                return;

            // A row is written for every page that was not cancelled, including pages whose fetch
            // failed; the fetch exception is passed to the columns.
            _output.Write(result, cancelToken);

            // Don't pursue children of failed fetchResult.
            if (fetchException == null)
            {
                // Limit workbook collection size.
                if ((!_searchTotal.HasValue || _found.Count < _searchTotal) &&
                    (!_searchDepth.HasValue || food.Level < _searchDepth))
                {
                    // When no column needed the content, the page is fetched here only if its
                    // links will be followed. A non-cancellation failure ends processing silently
                    // because the row is already written.
                    if (!_fetchNeeded)
                    {
                        try
                        {
                            fetchResult = await SeoToolsFetcher.FetchAsync(food.Url.AbsoluteUri, false, httpSettings, contract: null, ct: cancelToken)
                                .ConfigureAwait(false);
                        }
                        catch (Exception ex) when (!(ex is TaskCanceledException))
                        {
                            return;
                        }
                    }

                    GetNewFood(food, fetchResult, cancelToken);
                }
            }
        }

        private void GetNewFood(SpiderFood sourceFood, SeoToolsFetcher.FetchResult fetchResult, CancellationToken cancelToken)
        {
            // A null base URI makes relative links resolve against the page's own URL.
            var baseUri = GetBaseUri(fetchResult);

            var foundLinks = fetchResult.HtmlDocument.DocumentNode.SelectNodes("//a[@href!='']");
            if (foundLinks == null)
                return;

            foreach (var foundLink in foundLinks)
            {
                if (cancelToken.IsCancellationRequested)
                    return;

                var href = foundLink.Attributes["href"]?.Value.Trim();

                if (string.IsNullOrEmpty(href))
                    continue;

                var uri = href.ParseUrl(baseUri ?? sourceFood.Url, true, out var isInternal);

                if (uri == null)
                    continue;

                // When include filters exist, a link must match at least one of them; it is then
                // dropped if it matches any exclude filter.
                if (_spiderSettings.IncludeFilters?.Any() == true &&
                    !_spiderSettings.IncludeFilters.Any(e => e.IsMatch(uri.AbsoluteUri)))
                    continue;

                if (_spiderSettings.ExcludeFilters?.Any(e => e.IsMatch(uri.AbsoluteUri)) == true)
                    continue;

                if (!isInternal && _spiderSettings.IgnoreExternalLinks)
                    continue;

                var food = new SpiderFood
                {
                    AnchorText = foundLink.GetInnerText(),
                    Url = uri,
                    Level = sourceFood.Level + 1,
                    DiscoveredOn = sourceFood.Url,
                    Type = SpiderFoodType.Link,
                    IsInternal = isInternal
                };

                if (foundLink.Attributes["rel"] != null)
                    food.Rel = foundLink.Attributes["rel"].Value;

                // Limit collection size.
                lock (_found)
                {
                    // Checking the limit and adding the link under one lock stops concurrent tasks
                    // from racing past _searchTotal or queueing the same URL twice.
                    if (_searchTotal.HasValue && _found.Count >= _searchTotal)
                        return;

                    if (!_found.ContainsKey(food.Url.AbsoluteUri))
                    {
                        _queue.Enqueue(food);
                        _found.TryAdd(food.Url.AbsoluteUri, 0);
                    }
                }
            }
        }
        private static Uri GetBaseUri(SeoToolsFetcher.FetchResult fetchResult)
        {
            Uri baseUri = null;
            var baseNode = fetchResult.HtmlDocument.DocumentNode.SelectNodes("/html/head/base[@href!='']")?.FirstOrDefault();
            var baseHref = baseNode?.Attributes["href"]?.Value;
            // Only a non-empty base href other than "/" is used as the base URI.
            if (!string.IsNullOrEmpty(baseHref) && baseHref != "/")
                Uri.TryCreate(baseHref, UriKind.Absolute, out baseUri);

            return baseUri;
        }

        private ProgressWithStats<SpiderProgress> GetProgress(int unprocessed, int level)
        {
            // Found counts every URL ever queued and unprocessed counts those still waiting or in
            // flight. For example, 10 found with 4 unprocessed gives 6 processed and a Percentage
            // of 60.
            var found = _found.Count;

            var prog = new ProgressWithStats<SpiderProgress>
            {
                Stats = new SpiderProgress
                {
                    Found = found,
                    Queue = unprocessed,
                    Processed = found - unprocessed,
                    Memory = SeoToolsSettings.Instance.DebugMode ? SeoToolsUtils.GetMemoryUsage() : null,
                    Depth = level
                },
                Percentage = (double)(found - unprocessed) / found * 100
            };

            return prog;
        }
        private async Task<IList<ColumnResult>> FetchColumns(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // Task.WhenAll keeps results in the order of SelectedColumns even though the columns
            // are calculated concurrently.
            return await Task.WhenAll(
                _spiderSettings.SelectedColumns.Select(async (column, index) =>
                {
                    if (cancelToken.IsCancellationRequested)
                        return new ColumnResult();

                    try
                    {
                        return await column.Calculate(food, fetchResult, fetchException, cancelToken);
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException))
                    {
                        ErrorManager.ReportException(ex);

                        return new ColumnResult(
                            new CellResult
                            {
                                Value = SeoToolsConfig.ERROR_EXCEPTION,
                                Comment = ex.Message
                            }
                        );
                    }
                })
            );
        }
        private void AddInitialFood()
        {
            var initialFood = _spiderSettings.CurrentMode == SpiderMode.Spider
                ? GetInitialFoodSpiderMode()
                : _spiderSettings.CurrentMode == SpiderMode.List
                    ? GetInitialFoodListMode()
                    : _spiderSettings.CurrentMode == SpiderMode.Workbook
                        ? GetInitialFoodWorkbookMode()
                        : Enumerable.Empty<SpiderFood>();

            // The mode methods yield items lazily, so each item is added to _found before the next
            // one is produced.
            foreach (var food in initialFood)
            {
                _queue.Enqueue(food);
                _found.TryAdd(food.Url.AbsoluteUri, 0);
            }
        }
        private IEnumerable<SpiderFood> GetInitialFoodSpiderMode()
        {
            Uri.TryCreate(_spiderSettings.Url.Trim(), UriKind.Absolute, out var uri);
            return new[]
            {
                    new SpiderFood
                    {
                        Level = 0,
                        Url = uri,
                        IsInternal = true,
                        Type = SpiderFoodType.Root
                    }
                };
        }
        private IEnumerable<SpiderFood> GetInitialFoodListMode()
        {
            // Because AddInitialFood adds each yielded URL to _found before the next line is read,
            // a URL repeated in the file is queued only once. Blank lines and lines that are not
            // absolute URIs are skipped.
            foreach (var line in File.ReadAllLines(_spiderSettings.ListPath))
            {
                var urlString = line.Trim();
                if (!string.IsNullOrEmpty(urlString) &&
                    Uri.TryCreate(urlString, UriKind.Absolute, out var uri) &&
                    !_found.ContainsKey(uri.AbsoluteUri))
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
        private IEnumerable<SpiderFood> GetInitialFoodWorkbookMode()
        {
            var urlRange = ((Excel._Application)SeoToolsFunctions.ExcelApplication).Range[_spiderSettings.WorkbookAddress];
            Array urlValues;
            // Excel returns a 1-based two-dimensional array for a multi-cell range but a single
            // value for one cell, so a single value is wrapped in a 1-based 1×1 array to share the
            // same loop.
            if (urlRange.Count > 1)
            {
                urlValues = (Array)urlRange.Cells.Value;
            }
            else
            {
                urlValues = Array.CreateInstance(typeof(string), new[] { 1, 1 }, new[] { 1, 1 });
                urlValues.SetValue(urlRange.Cells.Value, 1, 1);
            }

            for (var yOffset = 0; yOffset < urlValues.GetUpperBound(0); yOffset++)
            {
                for (var xOffset = 0; xOffset < urlValues.GetUpperBound(1); xOffset++)
                {
                    // The offsets are zero-based and the array is one-based, hence the +1 on each
                    // index.
                    var urlRangeValue = urlValues.GetValue(yOffset + 1, xOffset + 1);

                    if (urlRangeValue != null && Uri.TryCreate(urlRangeValue.ToString().Trim(), UriKind.Absolute, out var uri))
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

        #endregion

    }
}
