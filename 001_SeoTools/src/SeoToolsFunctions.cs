/*
 * Spreadsheet functions that run inside Excel and read the local disk or the web. Each public
 * function checks its inputs with Required, does its work, calls Tracking.Tracker.Function with
 * its own name, and returns either a value or an array for the sheet. Any exception is caught and
 * passed to ErrorManager.Instance.HandleError together with the function name and an anonymous
 * object of the arguments, so a failing call returns whatever that handler gives back instead of
 * throwing into Excel. The asynchronous web functions link Excel's cancellation token with
 * ApplicationLevelUdfCancellationTokenSource.Token, so either one stops the fetch. The web
 * functions fetch through SeoToolsFetcher and read the result with HTML.HtmlScraping.
 */
using ExcelDna.Integration;
using HtmlAgilityPack;
using Newtonsoft.Json;
using SeoToolsUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.XPath;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        /// <summary>
        /// List files in a directory.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "List all files in directory.", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static object DirectoryList(
            [ExcelArgument(Description = "Path")] string path,
            [ExcelArgument(Description = "Filter (i.e. '*.txt'; optional)")] string filter,
            [ExcelArgument(Description = "List directories instead of files (optional; default false)")] bool listDirectories,
            [ExcelArgument(Description = "Return absolute paths (optional; default false)")] bool absolutePaths,
            [ExcelArgument(Description = "Recursive (optional; default false)")] bool recursive
        )
        {
            try
            {
                // The path is validated before the DirectoryInfo is built, so an empty path goes
                // to the error handler and is never used as a directory.
                Required(path, "Path");

                // Building a DirectoryInfo does not touch the disk, so a path that does not exist
                // only fails when GetFiles or GetDirectories runs inside the helper, and that
                // exception reaches the catch below.
                DirectoryInfo directory = new DirectoryInfo(path);

                List<string> result = new List<string>();
                // The helper adds to the one shared list, so entries from every level of a
                // recursive walk end up in a single flat list in the order they were found.
                _DirectoryList(result, directory, filter, listDirectories, absolutePaths, recursive);

                // The tracker is reached only after the whole listing has succeeded, so a call
                // that fails does not reach it.
                Tracking.Tracker.Function("DirectoryList");

                // The flat list is passed through ArrayUtils.Transpose and then Adjust, which give
                // the shape of the array that goes back to the sheet.
                return Adjust(Utils.ArrayUtils.Transpose((IEnumerable<object>)result));
            }
            catch (Exception e)
            {
                // An exception from any level of the recursive walk, such as one unreadable
                // subfolder, ends here and fails the whole call; the partial list is dropped.
                return ErrorManager.Instance.HandleError("DirectoryList", e, null, true, new {path, filter, listDirectories, absolutePaths, recursive});
            }
        }

        /// <summary>
        /// Adds the names of one directory's entries to result and, if recursive is set, then does
        /// the same for each subdirectory. Entries of a parent come before those of its children.
        /// </summary>
        static void _DirectoryList(List<string> result, DirectoryInfo directory, string filter, bool listDirectories, bool absolutePaths, bool recursive)
        {
            // listDirectories picks which kind of entry is listed; the other kind is never
            // included in the same call.
            if(listDirectories)
            {
                // An empty or null filter means the overload without a search pattern is used, so
                // every entry is listed.
                if (!string.IsNullOrEmpty(filter))
                {
                    result.AddRange(
                        directory.GetDirectories(filter)
                        .Select(e=> absolutePaths ? e.FullName : e.Name));
                }
                else
                {
                    result.AddRange(
                        directory.GetDirectories()
                        .Select(e=> absolutePaths ? e.FullName : e.Name));
                }
            }
            else
            {
                // Only files are listed here. With absolutePaths off just the bare name is added,
                // so in a recursive listing two files called a.txt in different folders both show
                // up as "a.txt" and cannot be told apart.
                if (!string.IsNullOrEmpty(filter))
                {
                    result.AddRange(
                        directory.GetFiles(filter)
                        .Select(e => absolutePaths ? e.FullName : e.Name));
                }
                else
                {
                    result.AddRange(
                        directory.GetFiles()
                        .Select(e => absolutePaths ? e.FullName : e.Name));
                }
            }
            // When recursive is set, we execute this method recursively over all
            // sub directories.
            if(recursive)
            {
                // The subdirectories to walk into are fetched without the filter, so the filter
                // limits only what is listed and never which folders are searched.
                foreach (DirectoryInfo subDirectory in directory.GetDirectories())
                {
                    // The same flags are passed on, so every level is listed the same way as the
                    // top one.
                    _DirectoryList(result, subDirectory, filter, listDirectories, absolutePaths, recursive);
                }
            }

        }

        /// <summary>
        /// Get distinct values.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Returns all unique items in an array or range", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static object Distinct([ExcelArgument(Description = "")] object[,] vector)
        {
            try
            {
                // A null range is turned into an exception so that it reaches the error handler
                // below like any other failure.
                if (vector == null)
                {
                    throw new ArgumentNullException("vector");
                }


                // A single cell that holds ExcelMissing stands for an argument that was left out,
                // and it gives an empty 0x0 array instead of one blank row.
                if (vector.GetUpperBound(0) == 0
                    && vector.GetUpperBound(1) == 0
                    && vector[0, 0].GetType() == typeof (ExcelMissing))
                {
                    return new object[0, 0];
                }

                // We store the hash result with the row number, so we 
                // can compare the actual values when there is a hash match.
                // This is to prevent hash collisions (Multiple values having
                // the same hash value).
                List<MatrixRowHash> distinctHashList = new List<MatrixRowHash>();

                // Rows are looked at in sheet order and only the first copy of each row is kept,
                // so the output keeps the order in which rows first appear.
                for (int row = 0; row <= vector.GetUpperBound(0); row++)
                {
                    // Each entry records a hash of the row together with the row's index, and that
                    // index is used later to copy the original cells.
                    MatrixRowHash curRowHash = MatrixRowHash.GetFromRow(vector, row);

                    // Checking the hash first skips most rows cheaply, and MatrixRowEquals then
                    // compares the cells so that two different rows with the same hash are both
                    // kept. The scan over the kept list makes the whole loop grow with rows times
                    // unique rows.
                    if (!distinctHashList.Any(rowHash => rowHash.Hash == curRowHash.Hash &&
                                                         MatrixRowEquals(vector, rowHash.Row, row)))
                    {
                        // Example: rows (a,1), (b,2), (a,1) keep indices 0 and 1; row 2 matches
                        // row 0 on both hash and cells, so it is dropped.
                        distinctHashList.Add(curRowHash);
                    }
                }

                // Now prepare the actual result.
                object[,] distinctVector = new object[distinctHashList.Count, vector.GetUpperBound(1) + 1];
                // The result has as many rows as there are unique rows and the same number of
                // columns as the input, so for the example above it is 2x2.
                for (int row = 0; row < distinctHashList.Count; row++)
                {
                    for (int col = 0; col <= vector.GetUpperBound(1); col++)
                    {
                        // Cells are copied from the input by the stored row index, so the values
                        // come back exactly as they were passed in.
                        distinctVector[row, col] = vector[distinctHashList[row].Row, col];
                    }
                }

                // The tracker is only reached when the whole result has been built without error.
                Tracking.Tracker.Function("Distinct");

                return distinctVector;
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("Distinct", ex, null, true, new {vector});
            }
        }

        /// <summary>
        /// Two rows of the same matrix are equal only if every column is equal. The loop stops at
        /// the first column that differs.
        /// </summary>
        static bool MatrixRowEquals(object[,] matrix, int row1, int row2)
        {
            for (int col = 0; col <= matrix.GetUpperBound(1); col++)
            {
                // The static object.Equals treats two nulls as equal and compares boxed numbers by
                // value, but a number and a text that looks like it, such as 1.0 and "1", are not
                // equal, and text is compared with case.
                if (!Equals(matrix[row1, col], matrix[row2, col]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the domains age in days.
        /// </summary>
        /// <param name="domain"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Returns number of days since the domain was registered.", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> DomainAge([ExcelArgument(Description = @"Domain")]string domain, CancellationToken ct)
        {
            // Linking the tokens means that either Excel's cancellation of this cell or the
            // application-level token cancels the WhoIs lookup.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);
            try
            {
                Required(domain, "Domain");

                // Only the domain part of the input is used, as given by UriUtils.UrlProperty, so
                // the input may also be a full URL.
                domain = Utils.UriUtils.UrlProperty(domain, "domain");

                DateTime? created = null;
                // The lookup is awaited with the linked token, so a cancelled call ends up in the
                // catch below.
                created = await Networking.WhoIs.GetDomainCreated(domain, cts.Token);
                Tracking.Tracker.Function("DomainAge");
                // When no creation date is found the result is 0 rather than an error, so on the
                // sheet 0 can mean either a domain registered today or an unknown date.
                if (!created.HasValue)
                    return 0;
                // The age is the local time now minus the creation date, rounded to whole days.
                // Example: a creation date 10.6 days back gives 11, and 10.4 days back gives 10.
                return (int)Math.Round((DateTime.Now - created.Value).TotalDays);
            }
            catch (Exception e)
            {
                // The extra text handed to the error handler points to the tlds settings in
                // SeoTools.config.xml as the place to look when the WhoIs lookup fails.
                return ErrorManager.Instance.HandleError("DomainAge", e, "For WhoIs problems check tlds in SeoTools.config.xml.", true, new {domain});
            }
            finally
            {
                cts.Dispose();
            }
        }

        /// <summary>
        /// Downloads the file and returns the path where it was saved. The file name or extension isn't validated in anyway.
        /// </summary>
        /// <param name="url">Url from which to download.</param>
        /// <param name="downloadDirectory">Local directory where the file will be downloaded. Created if it doesn't exist.</param>
        /// <param name="fileName">Custom filename. Download default filename and extension from the server if not specified.</param>
        /// <returns></returns>
        [ExcelFunction(Description = "Downloads the file and returns the path.", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> DownloadFile(
            [ExcelArgument(Description = "")]string url,
            [ExcelArgument(Description = "Local download directory. Created if it doesn't exist.")]string downloadDirectory,
            [ExcelArgument(Description = "Optional custom filename.")]string fileName, CancellationToken ct)
        {
            CancellationTokenSource ct2 = null;
            try
            {
                // Excel's token and the application-level token are linked so that either can stop
                // a download in progress.
                ct2 = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                // Both Url and DownloadDirectory are required; fileName may be empty and is passed
                // on as it is.
                Required(url, "Url");
                Required(downloadDirectory, "DownloadDirectory");

                DirectoryInfo di = new DirectoryInfo(downloadDirectory);
                // The target directory is created before the download starts, so it is left behind
                // even if the download then fails.
                if (!di.Exists)
                {
                    di.Create();
                }

                // The tracker runs before the download, so it is called for attempts that later
                // fail too.
                Tracking.Tracker.Function("DownloadFile");
                
                // Protect resources from excessive invocations.
                var path = await DownloadFileThrottler.RunAsync(() => SeoToolsFetcher.DownloadFileAsync(url, downloadDirectory, fileName, ct2.Token));
                // The returned value is whatever path DownloadFileAsync gives back, and it becomes
                // the cell's value.
                return path;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("DownloadFile", e, null, true, new {url, downloadDirectory, fileName});
            }
            finally
            {
                ct2?.Dispose();
            }
        }

        /// <summary>
        /// Given an input string find the longest common subsequence in an array of strings.
        /// </summary>
        /// <param name="input0"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Given an input string find the longest common subsequence in a vector of strings.", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static object FindDuplicateContent([ExcelArgument(Description = "")]string input0, [ExcelArgument(Description = "")]object[] vector)
        {
            try
            {
                // Only input0 is required; a null vector fails when its Length is read and is sent
                // to the error handler.
                Required(input0, "Input0");

                // Find longest common subsequence in all strings
                string lcs = "";
                // Each string in the range is compared with input0, and the longest result of
                // Utils.StringUtils.LCS over all of them is kept. An empty range gives an empty
                // string.
                for (int i = 0, length = vector.Length; i < length; i++)
                {
                    // The "as string" cast turns numbers, blanks and other non-text cells into
                    // null, so they are skipped.
                    string item = vector[i] as string;

                    // Dont compare the same string
                    if (item == null || item.Equals(input0)) continue;

                    // Text that is exactly equal to input0 was skipped on the line before, so the
                    // input's own cell inside the range does not match itself. Any exact copy of
                    // the text elsewhere in the range is skipped too.
                    string lcs2 = Utils.StringUtils.LCS(input0, item);

                    // Only a strictly longer result replaces the current one, so when two items
                    // give results of the same length the first one wins.
                    if (lcs2.Length > lcs.Length)
                        lcs = lcs2;
                }

                Tracking.Tracker.Function("FindDuplicateContent");
                return lcs;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("FindDuplicateContent", e, null, true, new {input0, vector});
            }
        }

        /// <summary>
        /// String.Format as a formula. All remaining parameters after format gets concatenated with .Concat()
        /// </summary>
        /// <param name="format">.Net format.</param>
        /// <param name="vector0">Array or range.</param>
        /// <param name="vector1">Array or range.</param>
        /// <param name="vector2">Array or range.</param>
        /// <param name="vector3">Array or range.</param>
        /// <param name="vector4">Array or range.</param>
        /// <param name="vector5">Array or range.</param>
        /// <param name="vector6">Array or range.</param>
        /// <param name="vector7">Array or range.</param>
        /// <param name="vector8">Array or range.</param>
        /// <param name="vector9">Array or range.</param>
        /// <returns></returns>
        [ExcelFunction(Description = "Format strings as in .Net. Useful for string concatenation.", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static object Format([ExcelArgument(Description = "")]string format,
                                    [ExcelArgument(Description = "")]object[] vector0,
                                    [ExcelArgument(Description = "")]object[] vector1,
                                    [ExcelArgument(Description = "")]object[] vector2,
                                    [ExcelArgument(Description = "")]object[] vector3,
                                    [ExcelArgument(Description = "")]object[] vector4,
                                    [ExcelArgument(Description = "")]object[] vector5,
                                    [ExcelArgument(Description = "")]object[] vector6,
                                    [ExcelArgument(Description = "")]object[] vector7,
                                    [ExcelArgument(Description = "")]object[] vector8,
                                    [ExcelArgument(Description = "")]object[] vector9)
        {
            // An empty format returns an empty string before the try block and without the tracker
            // being called.
            if (string.IsNullOrEmpty(format))
            {
                return string.Empty;
            }
            try
            {
                // The ten ranges are put in a fixed order so that their cells can be numbered one
                // after another.
                var vectors = new List<object[]> { vector0, vector1, vector2, vector3, vector4, vector5, vector6, vector7, vector8, vector9 };

                // The ranges are flattened in order, so the format placeholders count across all
                // of them. Example: format "{0}-{2}" with vector0 = {"a","b"} and vector1 = {"c"}
                // gives "a-c".
                var allItems = vectors.SelectMany(e => e);
                // Null, empty, error and missing cells become empty strings, so blank cells format
                // as nothing instead of as the name of an Excel-DNA marker type.
                var pars = allItems.Select(e => e == null || e is ExcelEmpty || e is ExcelError || e is ExcelMissing ? "" : e).ToArray();
                Tracking.Tracker.Function("Format");
                // Invariant culture makes numbers and dates format the same way whatever the
                // user's regional settings, for example 1.5 always with a dot. A placeholder index
                // past the number of cells throws FormatException, which goes to the error
                // handler.
                return string.Format(CultureInfo.InvariantCulture, format, pars);
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("Format", e, null, true, new {format, vector0, vector1, vector2, vector3, vector4, vector5, vector6, vector7, vector8, vector9});
            }
        }

        /// <summary>
        /// Text to friendly url.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Convert text to friendly url.", Category = "SeoTools")]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static object FriendlyUrl([ExcelArgument(Description = "")]string text)
        {
            // Null or empty text returns an empty string without the tracker being called. This
            // function has no try block, so an exception from the conversion is not passed to
            // ErrorManager.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            Tracking.Tracker.Function("FriendlyUrl");
            return Utils.StringUtils.FriendlyUrl(text);
        }

        [ExcelFunction(Description = "Retreive a string from url", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> GetTextOnUrl(
            [ExcelArgument(Description = @"Url")] string url,
            [ExcelArgument(Description = @"Removes all tags and scripts (optional)")] bool InnerText,
            [ExcelArgument(Description = @"HttpSettings (optional)")] string xmlHttpSettings, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                // Either Excel's cancellation or the application-level token stops the fetch.
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, "Url");

                // The optional settings text is parsed with HttpSettings.Parse and passed to the
                // fetcher together with the linked token.
                var fetchResult = await SeoToolsFetcher.FetchAsync(url, default(bool?), HttpSettings.Parse(xmlHttpSettings), null, cts.Token);

                // When InnerText is set, the text nodes found by HtmlTextAnalysis in the parsed
                // document are joined with single spaces instead of returning the raw response.
                if (InnerText)
                {
                    var text = Analysis.HtmlTextAnalysis.GetTextNodes(fetchResult.HtmlDocument);
                    return string.Join(" ", text) ?? string.Empty;
                }

                // Without InnerText the raw body is returned, and a null body becomes an empty
                // string.
                return fetchResult.Body ?? string.Empty;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("GetTextOnUrl", e, null, true, new {url, xmlHttpSettings});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = @"Returns the HTML canonical on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlCanonical(
            [ExcelArgument(Description = @"Page url")] string url, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                // The tokens are linked so that the page fetch can be cancelled from Excel or from
                // the application.
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, "Url");
                Tracking.Tracker.Function("HtmlCanonical");
                // The canonical link is read by HtmlScraping.GetHtmlCanonical from the fetched
                // page, which was fetched with no custom settings.
                return HTML.HtmlScraping.GetHtmlCanonical(await SeoToolsFetcher.FetchAsync(url, default(bool?), null, null, cts.Token));
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("HtmlCanonical", e, null, true, new {url});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        [ExcelFunction(Description = @"Html decodes a string.", Category = "SeoTools")]
        public static string HtmlDecode([ExcelArgument(Description = @"")]string input)
        {
            // Null or empty input returns an empty string without the tracker being called.
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            Tracking.Tracker.Function("HtmlDecode");
            // WebUtility.HtmlDecode turns named and numeric entities back into characters, one
            // level only. Example: "&lt;b&gt;" becomes "<b>", and "&amp;lt;" becomes "&lt;".
            return WebUtility.HtmlDecode(input);
        }

        [ExcelFunction(Description = @"Html encodes a string.", Category = "SeoTools")]
        public static string HtmlEncode([ExcelArgument(Description = @"")]string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // HttpUtility.HtmlEncode first escapes the markup characters such as <, >, & and
            // quotes. The loop below then makes sure no non-ASCII character is left in the output.
            char[] result = System.Web.HttpUtility.HtmlEncode(input).ToCharArray();

            // The capacity is the input length plus ten percent, a first guess that the
            // StringBuilder grows past when there are many entities.
            StringBuilder sb = new StringBuilder(input.Length + (int)(input.Length * 0.1));
            foreach (char c in result)
            {
                // Each character's UTF-16 code is checked, and any code above 127 is written as a
                // decimal numeric entity. Example: "€" (8364) becomes "&#8364;", so the output is
                // plain ASCII.
                int val = Convert.ToInt32(c);
                if (val > 127)
                    // above standard ASCII 
                    sb.AppendFormat("&#{0};", val);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        [ExcelFunction(Description = @"Returns the inner text of the first HTML element with specified tagName (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlFirst(
            [ExcelArgument(Description = @"")] string url,
            [ExcelArgument(Description = @"Name of element")] string tagName,
            [ExcelArgument(Description = @"Retreive the n'th element found on page (optional; default 1)")] int index, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, "Url");
                Required(tagName, "TagName");

                // An index below 1, such as the 0 that an omitted optional number gives, is
                // treated as 1, so the first match is returned.
                if (index < 1)
                {
                    index = 1;
                }

                // The tag name is lowercased so that "H1" and "h1" ask for the same element.
                tagName = tagName.ToLower();
                Tracking.Tracker.Function("HtmlFirst");
                // A null from GetHtmlFirst, as when the element is not found, is returned as an
                // empty string instead of an error.
                return HTML.HtmlScraping.GetHtmlFirst(await SeoToolsFetcher.FetchAsync(url, default(bool?), null, null, cts.Token), tagName, index) ?? "";
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("HtmlFirst", e, null, true, new {url, tagName, index});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Get H1 content.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the first HTML H1 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlH1([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            // The tracker is called here and again inside HtmlFirst, once under each name. HtmlH2
            // and HtmlH3 below work the same way with their own tag.
            Tracking.Tracker.Function("HtmlH1");
            return await HtmlFirst(url, @"h1", 1, ct);
        }

        /// <summary>
        /// Get H2 content.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the first HTML H2 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlH2([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            Tracking.Tracker.Function("HtmlH2");
            return await HtmlFirst(url, @"h2", 1, ct);
        }

        /// <summary>
        /// Get H3 content.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the first HTML H3 element on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlH3([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            Tracking.Tracker.Function("HtmlH3");
            return await HtmlFirst(url, @"h3", 1, ct);
        }

        /// <summary>
        /// Gets arbitrary META content
        /// </summary>
        /// <param name="url">Url of the page.</param>
        /// <param name="metaName">The name of the META tag (author, googlebot, robots, keywords, description, 
        /// refresh, copyright, contact, last-modified, cache-control, content-language, content-type, expires, pragma)</param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns arbitrary HTML meta content on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlMeta([ExcelArgument(Description = @"Page url")] string url, [ExcelArgument(Description = @"The name of the meta tag (author, googlebot, robots, keywords, description, refresh, copyright, contact, last-modified, cache-control, content-language, content-type, expires, pragma)")] string metaName, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);
                
                Required(url, "Url");
                Required(metaName, "MetaName");

                Tracking.Tracker.Function("HtmlMeta");
                // The meta name is passed on as given, and the page is fetched with the shorter
                // FetchAsync overload that takes only the url and token.
                return HTML.HtmlScraping.GetHtmlMeta(await SeoToolsFetcher.FetchAsync(url, cts.Token), metaName);
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("HtmlMeta", e, null, true, new {url, metaName});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Get META Description tag.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the HTML meta description on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlMetaDescription([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            Tracking.Tracker.Function("HtmlMetaDescription");
            return await HtmlMeta(url, @"description", ct);
        }

        /// <summary>
        /// Get META Keywords tag.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the HTML meta keywords on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlMetaKeywords([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            Tracking.Tracker.Function("HtmlMetaKeywords");
            return await HtmlMeta(url, @"keywords", ct);
        }

        /// <summary>
        /// Get META Robots 
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns HTML meta robots on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlMetaRobots([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            Tracking.Tracker.Function("HtmlMetaRobots");
            // The name is passed in capitals as "ROBOTS", so finding the tag depends on how
            // GetHtmlMeta compares meta names.
            return await HtmlMeta(url, @"ROBOTS", ct);
        }

        /// <summary>
        /// Get HTML Title.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns the HTML title on a page (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HtmlTitle([ExcelArgument(Description = @"")] string url, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(url, "Url");
                Tracking.Tracker.Function("HtmlTitle");
                // The title is read by HtmlScraping.GetHtmlTitle from the fetched page, and the
                // result is passed back to Excel unchanged.
                return HTML.HtmlScraping.GetHtmlTitle(await SeoToolsFetcher.FetchAsync(url, cts.Token));
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("HtmlTitle", e, null, true, new {url});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Returns response HTTP headers.
        /// </summary>
        /// <param name="pageUrl"></param>
        /// <param name="headerName"></param>
        /// <returns></returns>
        [ExcelFunction(Description = @"Returns response HTTP header (cached).", Category = "SeoTools", IsMacroType = true)]
        [SeoTools.ExecutionHandlers.SuppressInDialog]
        public static async Task<object> HttpHeader(
            [ExcelArgument(Description = @"Page url")] string pageUrl,
            [ExcelArgument(Description = @"Header name (optional). Leave blank to get all headers")] string headerName, CancellationToken ct)
        {
            CancellationTokenSource cts = null;
            try
            {
                cts = CancellationTokenSource.CreateLinkedTokenSource(ct, ApplicationLevelUdfCancellationTokenSource.Token);

                Required(pageUrl, "PageUrl");

                var fetchResult = await SeoToolsFetcher.FetchAsync(pageUrl, cts.Token);

                // An empty header name asks for every header. They are returned as a two-column
                // array of name and value, and in this branch the tracker is not called.
                if (string.IsNullOrEmpty(headerName))
                {
                    // The array has one row for each key in Headers, so the loop below fills every
                    // row exactly once.
                    string[,] headers = new string[fetchResult.Headers.Count, 2];
                    int i = 0;
                    // Rows follow the order of Headers.Keys, and each value is read again by its
                    // key.
                    foreach (string key in fetchResult.Headers.Keys)
                    {
                        headers[i, 0] = key;
                        headers[i, 1] = fetchResult.Headers[key];
                        i++;
                    }
                    return Adjust(headers);
                }

                // A header that is not present reads as null, which leads to the not-found value
                // below instead of an empty cell.
                if (fetchResult.Headers[headerName] != null)
                {
                    Tracking.Tracker.Function("HttpHeader");
                    return fetchResult.Headers[headerName];
                }

                // A missing header returns the SeoToolsConfig.ERROR_VALUE_NOT_FOUND constant, not
                // an exception, and the tracker is not called.
                return SeoToolsConfig.ERROR_VALUE_NOT_FOUND;
            }
            catch (Exception e)
            {
                return ErrorManager.Instance.HandleError("HttpHeader", e, null, true, new {pageUrl, headerName});
            }
            finally
            {
                cts?.Dispose();
            }
        }

        /// <summary>
        /// Queues DownloadFile calls beyond five at a time, the number of downloads the fetcher
        /// itself runs at once.
        /// </summary>
        private static readonly RequestThrottlingDevice DownloadFileThrottler = new RequestThrottlingDevice(5);
    }
}
