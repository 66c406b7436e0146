/*
 * Turns a configured definition into spreadsheet cells built from a web response. Init reads the
 * Fetch settings, the Parse and Fail elements and the paging setup. GetResult then builds a model
 * and fetches the templated URL, reusing a caller-supplied cache keyed by the final URL. It passes
 * the response to Parse and fetches again while fail rules ask for a retry. Parse runs the fail
 * rules first, joins the parser outputs side by side, trims rows against a take limit while
 * advancing the page cursor, adds a title row and reorders columns. Init must run before
 * TableValue, AllowExcludeHeaders or GetResult, which read the parser arrays it fills.
 */
namespace SeoTools.Connectors
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Security;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using ExcelDna.Integration;
    using SeoTools;
    using SeoTools.Connectors.Parsers;
    using SeoTools.Connectors.Parsers.Exceptions;
    using SeoTools.Connectors.UI;
    using SeoTools.Connectors.Paging;
    using SeoTools.UI.TaskPaneWizard;
    using SeoTools.UI.TaskPaneWizard.Parameters;
    using SeoTools.Utils;
    using Tracking;
    using System.Threading.Tasks;
    using System.Threading;

    public sealed class RestConnector : AbstractConnector
    {
        /// <summary>
        /// Raw XML of the Parse element, kept so the debugger can rebuild parsers from it; null
        /// when there is no Parse element.
        /// </summary>
        private string _parsersXmlDefinition;
        private AbstractParser[] _parsers;
        private FailParser[] _failParsers;
        private XElement _httpSettings;
        /// <summary>
        /// Filled lazily by GetHeaders; AllowExcludeHeaders reads this field directly, so
        /// GetHeaders must have run before it.
        /// </summary>
        private ResultField[] _headers;

        public string UrlTemplate
        {
            get;
            set;
        }

        // constructors 

        public RestConnector(XElement xmlDefinition, Suite suite): base(xmlDefinition, suite)
        {
            // Only when a Fetch element exists is its Url attribute read; otherwise UrlTemplate
            // stays null, and GetUrl then yields an empty URL.
            var xFetch = XmlUtils.GetElement(XmlDefinition, "Fetch");
            if (xFetch != null)
            {
                UrlTemplate = XmlUtils.AttributeValueOrThrow<string>(xFetch, "Url");
            }
        }
      

        public override bool TableValue
        {
            get
            {
                var parserCount= _parsers.Length;
                // Needs at least one parser: _parsers[0] is read whenever the base value is false
                // and there is not more than one parser.
                return base.TableValue || parserCount > 1 || _parsers[0] is ArrayParser || (parserCount== 1 && _parsers[0].Children!=null && _parsers[0].Children.Any());
            }
        }

        public override bool AllowExcludeHeaders
        {
            get
            {
                // Excluding headers is offered when more than one column exists or when the first
                // parser is a TableParser.
                return _headers.Count() > 1 || _parsers[0] is TableParser;
            }
        }

        // methods 

        public override void Init()
        {
            // The first HttpSettings element under Fetch, or null; GetHttpSettings overlays it on
            // the global settings for each request.
            _httpSettings = XmlUtils.GetElements(XmlDefinition, "Fetch.HttpSettings").FirstOrDefault();

            var xparse = XmlDefinition.Element("Parse");
            _parsers = BuildParsers(xparse);
            _parsersXmlDefinition = xparse?.ToString();
            _failParsers = BuildFailParsers(XmlDefinition.Element("Fail"));

            // REST paging wins; batch paging is built only when REST paging yields null, and the
            // cast lets both sides of ?? share one type.
            Paging = RestPaging.Build(XmlDefinition, this) ?? (AbstractPaging)BatchPaging.Build(XmlDefinition, this);

            base.Init();
            UpdateToolTips();
            UpdateBatchParameterToolTip();
        }

        private void UpdateToolTips()
        {
            foreach (IParameter parameter in Parameters)
            {
                parameter.UpdateHelpText();
            }
        }

        private void UpdateBatchParameterToolTip()
        {
            // Without paging or a batch parameter there is no tooltip to extend.
            if (Paging==null || string.IsNullOrEmpty(Paging.BatchParameter))
            {
                return;
            }

            foreach (IParameter parameter in Parameters)
            {
                if (parameter.Identifier == Paging.BatchParameter)
                {
                    // A blank line separates the hint from any existing text; the break means only
                    // the first parameter with that identifier is changed.
                    parameter.HelpTooltip += !string.IsNullOrEmpty(parameter.HelpTooltip)
                        ? Environment.NewLine + Environment.NewLine
                        : string.Empty;
                    parameter.HelpTooltip += "Each item must be separated by a new line";
                    break;
                }
            }
        }

        private AbstractParser[] BuildParsers(XElement xParse)
        {
            // Each child of Parse becomes one parser, in document order; a missing Parse element
            // gives an empty array instead of null. The debugger also calls this method to rebuild
            // parsers from edited XML.
            var parsers = xParse?.Elements()
                .Select(e => ParserFactory.Build(e, this))
                .ToArray();
            if (parsers == null)
            {
                parsers = new AbstractParser[0];
            }
            return parsers;
        }

        private FailParser[] BuildFailParsers(XElement xFail)
        {
            // Same shape as BuildParsers, for the Fail rules; no Fail element gives an empty
            // array.
            var parsers = xFail?.Elements()
                .Select(e => FailParser.Build(e, this))
                .ToArray();
            if (parsers == null)
            {
                parsers = new FailParser[0];
            }
            return parsers;
        }

        //IDataSuiteConnector 

        public async override Task<ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
        {
            var model = await GetModel(values, cursor);
            ResultCell[,] result = null;

            // Counts retries already done; each retry repeats the whole fetch-and-parse step.
            int retried = 0;
            while (true)
            {
                try
                {
                    SeoToolsFetcher.FetchResult fetchResult = await Fetch(model, hideStatusBar, cache, ct);
                    // The raw fetch result is stored in the model before parsing, under the key
                    // "FetchedResult".
                    model.Dictionary["FetchedResult"] = fetchResult;
                    result = Parse(model, fetchResult, _parsers, _failParsers, cursor);
                    break;
                }

                catch (RetryException e)
                {
                    // With RetryTimes 2 the loop waits and fetches again twice, and a third
                    // RetryException is rethrown as a plain Exception carrying only its message.
                    // The delay honours the cancellation token, so a cancel ends the wait with an
                    // exception.
                    if (e.RetryTimes > retried)
                    {
                        await Task.Delay(e.RetryAfter, ct);
                        retried++;
                    }
                    else
                    {
                        throw new Exception(e.Message);
                    }
                }
            }

            // Usage is recorded only after a successful parse.
            Tracker.Connector(FullIdentifier, "rest", Suite != null && Suite.IsFromDirectory);

            return result;
        }

        public override ResultField[] GetHeaders()
        {
            // Computed once from _parsers and reused; Parse builds its own headers from the
            // parsers it is given.
            return _headers ?? (_headers = InitHeaders(_parsers));
        }

        /// <summary>
        /// Headers are gathered in parser order, matching the order in which Parse joins the
        /// parsers' columns.
        /// </summary>
        ResultField[] InitHeaders(IEnumerable<AbstractParser> parsers)
        {
            var headers = new List<ResultField>();

            foreach (var parser in parsers)
            {
                headers.AddRange(parser.GetHeaders());
            }
            return headers.ToArray();
        }

        private void HandleErrors(ConnectorModel model, SeoToolsFetcher.FetchResult fetchResult, FailParser[] failParsers)
        {
            // Rules named by another rule's RequestId only supply messages: the loop skips them,
            // and they run only when a Request action asks for them.
            var statusCodeOnlyParsersIds = failParsers.Where(x => !string.IsNullOrEmpty(x.RequestId)).Select(x => x.RequestId).ToArray();

            foreach (var failParser in failParsers.Where(x =>
                !statusCodeOnlyParsersIds.Contains(x.Parser.Identifier)))
            {
                // The empty-body check runs before the rule's parser. With an EmptyResult action,
                // Parse catches the exception and returns no data rows; otherwise the rule's
                // message or "Failed." is thrown.
                if (failParser.FailIf == FailIfValues.EmptyResponse && string.IsNullOrEmpty(fetchResult.Body))
                {
                    if (failParser.FailAction == FailActionValues.EmptyResult)
                    {
                        throw new EmptyResultException();
                    }
                    throw new Exception(failParser.Message ?? "Failed.");
                }

                // The rule's parser runs with no selected headers; the checks below look only at
                // the first cell of its output.
                var error = failParser.Parser.Parse(fetchResult, model, null);

                bool hasError = false;
                string errorMessage = null;

                // A FailIf value with no branch here leaves hasError false, so such a rule never
                // fires.
                if (failParser.FailIf == FailIfValues.IsNotEmpty)
                {
                    (hasError, errorMessage) = IsErrorIfIsNotEmpty(error);
                }
                else if (failParser.FailIf == FailIfValues.IsEmpty)
                {
                    (hasError, errorMessage) = IsErrorIfIsEmpty(error);
                }
                else if (failParser.FailIf == FailIfValues.IsEqual)
                {
                    (hasError, errorMessage) = IsErrorIfIsEqual(error, failParser.FailIfComparedTo);
                }
                else if (failParser.FailIf == FailIfValues.IsNotEqual)
                {
                    (hasError, errorMessage) = IsErrorIfIsNotEqual(error, failParser.FailIfComparedTo);
                }
                else if (failParser.FailIf == FailIfValues.RegexMatches)
                {
                    (hasError, errorMessage) = IsErrorIfRegexMatches(error, failParser.FailIfComparedTo);
                }

                if (hasError)
                {
                    // For a Request action, the referenced rule's parser runs on the same response
                    // and its first cell, when it is a string, replaces the error message.
                    var statusCodeError = failParser.FailAction == FailActionValues.Request && failParser.RequestId != null
                        ? failParsers.Where(x => x.Parser.Identifier == failParser.RequestId).FirstOrDefault().Parser
                            .Parse(fetchResult, model, null)
                        : null;

                    if (statusCodeError != null)
                    {
                        errorMessage = statusCodeError[0, 0].Value as string;
                    }

                    // The action decides the outcome: EmptyResult marks the result empty, Retry
                    // hands control back to GetResult's loop, and anything else throws.
                    if (failParser.FailAction == FailActionValues.EmptyResult)
                    {
                        throw new EmptyResultException();
                    }
                    if (failParser.FailAction == FailActionValues.Retry)
                    {
                        throw new RetryException(failParser.RetryAfter, failParser.RetryTimes, failParser.Message ?? "Failed to retrieve values.");
                    }
                    // With no Message the parsed text or "Failed." is used. A Message with {0}
                    // gets the parsed text inserted, so "API said: {0}" with "quota" becomes "API
                    // said: quota". Any other Message is used as it stands.
                    throw new Exception(failParser.Message == null
                        ? errorMessage ?? "Failed."
                        : (failParser.Message.Contains("{0}")
                            ? string.Format(failParser.Message, errorMessage)
                            : failParser.Message));
                }
            }
        }

        /// <summary>
        /// The inverse of IsErrorIfIsEmpty that keeps its text, so a first cell "x" gives (true,
        /// "x").
        /// </summary>
        private (bool hasError, string errorMessage) IsErrorIfIsNotEmpty(ResultCell[,] error)
        {
            (bool hasError, string errorMessage) = IsErrorIfIsEmpty(error);
            return (!hasError, errorMessage);
        }

        /// <summary>
        /// Only the first cell counts. It is present only when it is a string that is not just
        /// whitespace and not an ExcelError, so a number such as 5 counts as empty. The returned
        /// text is untrimmed.
        /// </summary>
        private (bool hasError, string errorMessage) IsErrorIfIsEmpty(ResultCell[,] error)
        {
            if (error != null && error.Length > 0)
            {
                var e = error[0, 0].Value;
                if (e != null && !(e is ExcelError))
                {
                    var text = e as string;
                    if (!string.IsNullOrEmpty(text?.Trim()))
                    {
                        return (false, text);
                    }
                }
            }
            return (true, null);
        }

        /// <summary>
        /// The comparison is case-insensitive and culture-invariant; an empty first cell never
        /// counts as equal.
        /// </summary>
        private (bool hasError, string errorMessage) IsErrorIfIsEqual(ResultCell[,] error, string comparedTo)
        {
            string errorMessage = IsErrorIfIsEmpty(error).errorMessage;
            return (errorMessage != null && errorMessage.Equals(comparedTo, StringComparison.InvariantCultureIgnoreCase), errorMessage);
        }

        /// <summary>
        /// comparedTo is the regex pattern, matched case-insensitively; an empty first cell never
        /// matches.
        /// </summary>
        private (bool hasError, string errorMessage) IsErrorIfRegexMatches(ResultCell[,] error, string comparedTo)
        {
            string errorMessage = IsErrorIfIsEmpty(error).errorMessage;
            return (errorMessage != null && Regex.IsMatch(errorMessage, comparedTo, RegexOptions.IgnoreCase), errorMessage);
        }

        private (bool hasError, string errorMessage) IsErrorIfIsNotEqual(ResultCell[,] error, string comparedTo)
        {
            (bool hasError, string errorMessage) = IsErrorIfIsEmpty(error);
            // hasError false means text was found, so errorMessage is non-null here; an empty cell
            // therefore never triggers this rule.
            return (!hasError && !errorMessage.Equals(comparedTo, StringComparison.InvariantCultureIgnoreCase), errorMessage);
        }

        public ResultCell[,] Parse(ConnectorModel model, SeoToolsFetcher.FetchResult fetchResult, AbstractParser[] parsers, FailParser[] failParsers, PageCursor cursor = null)
        {
            bool isEmpty = false;

            try
            {
                // Only an empty-result outcome is absorbed here; other exceptions, RetryException
                // included, reach the caller.
                HandleErrors(model, fetchResult, failParsers);
            }
            catch (EmptyResultException)
            {
                isEmpty = true;
            }

            // Headers come from the parsers passed in rather than the cached _headers, so the
            // debugger's rebuilt parsers get matching headers.
            ResultField[] headers = InitHeaders(parsers);
            if (!headers.Any())
            {
                throw new ArgumentException("Connector has no headers.");
            }

            ResultField[] selectedHeaders = GetSelectedHeaders(model, headers);
            ResultField[] selectedHeadersOrdered = null;
            if (selectedHeaders != null)
            {
                // Duplicates are found ignoring case, as GetCustomFieldOrder matches identifiers
                // the same way.
                TestDuplicateFieldIds(selectedHeaders);
                selectedHeadersOrdered = GetSelectedHeadersOrdered(model, headers);
            }
            var includeHeaders = GetIncludeHeaders(model, headers);

            ResultCell[,] result = null;
            if (!isEmpty)
            {
                int? take = GetTake(model);
                // Parsers that return null are dropped, and the rest are joined side by side.
                result = parsers.Select(p => p.Parse(fetchResult, model, selectedHeaders, cursor))
                    .Where(p => p != null)
                    .ToList()
                    .ConcatHorizontal();

                // handle paging
                if (Paging != null && cursor != null)
                {
                    // Paging reads this response with the cursor before the rows of this page are
                    // counted.
                    Paging.Parse(model, fetchResult, cursor);

                    var rows = result.GetLength(0);

                    if (take.HasValue)
                    {
                        // With a TableParser the header row in the parser output is not counted on
                        // page 0 (offset -1), and one row is added back when headers are excluded.
                        // The model dictionary must hold ExcludeHeadersInResult for the cast.
                        // Example: take 100, 90 rows already fetched, 25 rows on a later page with
                        // offset 0: 10 remain, so 10 rows are kept and the count reaches 100.
                        int remainingRows = take.Value - cursor.FetchedRows;
                        int rowOffsetHeader = 0;
                        if (_parsers[0] is TableParser)
                        {
                            rowOffsetHeader = cursor.Page == 0 ? -1 : 0;

                            if ((bool)model.Dictionary["ExcludeHeadersInResult"])
                            {
                                rowOffsetHeader++;
                            }
                        }

                        // Once the limit is reached, later pages return no cells.
                        if (remainingRows < 1)
                        {
                            // the user limits scraping
                            result = null;
                        }
                        else if (remainingRows >= rows + rowOffsetHeader)
                        {
                            // The whole page fits within the limit.
                            cursor.FetchedRows += rows + rowOffsetHeader;
                        }
                        else
                        {
                            result = result.TakeRows(remainingRows);
                            cursor.FetchedRows += remainingRows;
                        }
                    }
                    else
                    {
                        // Without a take limit every row is counted, with no header offset.
                        cursor.FetchedRows += result.GetLength(0);
                    }
                }
            }

            if (includeHeaders)
            {
                // Titles go only on the first page of the first batch, or when there is no cursor,
                // so paged and batched calls show them once. This step needs selectedHeaders to be
                // non-null whenever headers are included.
                if (cursor == null || (cursor.Page == 0 && cursor.BatchPosition == 0))
                {
                    result = selectedHeaders
                        .Select(e => new ResultCell(e.Title))
                        .ToArray()
                        .ConcatVertical(result);
                }
            }

            // Reordering runs after the title row is added, so titles move with their columns.
            if (result != null && selectedHeaders != null && selectedHeadersOrdered != null && !selectedHeaders.SequenceEqual(selectedHeadersOrdered))
            {
                result = AdjustFieldOrder(result, selectedHeaders, selectedHeadersOrdered);
            }
                

            return result;
        }

        private ResultCell[,] AdjustFieldOrder(ResultCell[,] result, ResultField[] selectedHeaders, ResultField[] selectedHeadersOrdered)
        {
            // New column c takes old column fieldOrderIndexes[c]. Selected [a,b,c] and ordered
            // [c,a,b] give indexes [2,0,1], so old column 2 becomes column 0. Columns without an
            // index stay null.
            var fieldOrderIndexes = GetCustomFieldOrder(selectedHeaders, selectedHeadersOrdered);
            var rowsCount = result.GetLength(0);
            var columnsCount = result.GetLength(1);
            var newResult = new ResultCell[rowsCount, columnsCount];
            var counterColumn = 0;
            foreach (var sfIndex in fieldOrderIndexes)
            {
                for (int i = 0; i < rowsCount; i++)
                {
                    newResult[i, counterColumn] = result[i, sfIndex];
                }
                counterColumn += 1;
            }
            return newResult;
        }
        private List<int> GetCustomFieldOrder(ResultField[] selectedHeaders, ResultField[] selectedHeadersOrdered)
        {
            var fieldOrderIndexes = new List<int>();
            // For each field in the wanted order, its position among the selected headers is
            // found, ignoring case; a field missing from the selection adds no index.
            foreach (var customField in selectedHeadersOrdered)
            {
                int counter = 0;
                foreach (var selectedField in selectedHeaders)
                {
                    if (selectedField.Identifier.ToLower() == customField.Identifier.ToLower())
                    {
                        fieldOrderIndexes.Add(counter);
                    }
                    counter += 1;
                }
            }
            return fieldOrderIndexes;
        }

        private void TestDuplicateFieldIds(ResultField[] selectedHeaders)
        {
            foreach (var header in selectedHeaders)
            {
                // Throws on the first identifier that appears twice, ignoring case.
                if (selectedHeaders.Where(e => e.Identifier.ToLower() == header.Identifier.ToLower()).Count() > 1)
                {
                    throw new ArgumentException("Duplicate field id: " + header.Identifier);
                }
            }
        }

        string GetUrl(ConnectorModel model)
        {
            // An empty template gives an empty URL, which Fetch answers with an empty FetchResult
            // and ShowDebugger rejects.
            if (string.IsNullOrEmpty(UrlTemplate))
            {
                return string.Empty;
            }
            var url = CompileTemplate(model, UrlTemplate);
            return StringUtils.StripWhitespace(url);
        }

        HttpSettings GetHttpSettings(ConnectorModel model)
        {
            // The global settings are cloned, so per-request changes leave the shared instance
            // untouched. Cache is set false before the connector's HttpSettings element is
            // applied, and its values are compiled against the model.
            var httpSettings = SeoToolsSettings.Instance.GlobalHttpSettings.Clone();
            httpSettings.Cache = false;
            httpSettings = HttpSettings.Parse(_httpSettings, httpSettings, s => CompileTemplate(model, s));
            return httpSettings;
        }


        async Task<SeoToolsFetcher.FetchResult> Fetch(ConnectorModel model, bool hideStatusBar, Dictionary<string, object> cache, CancellationToken ct)
        {
            var url = GetUrl(model);
            // No request is made; fail rules and parsers then see an empty body, so an
            // EmptyResponse rule fires.
            if (string.IsNullOrEmpty(url))
            {
                return new SeoToolsFetcher.FetchResult();
            }

            SeoToolsFetcher.FetchResult result;
            // The cache is keyed by the final URL, so calls sharing the dictionary and producing
            // the same URL reuse one response.
            if (cache == null || !cache.ContainsKey(url))
            {
                // do not use cached value for each value
                var httpSettings = GetHttpSettings(model);

                // A failed fetch throws before anything is cached.
                result = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, null, ct, hideStatusBar: hideStatusBar);

                if (cache != null)
                {
                    cache[url] = result;
                }
            }
            else
            {
                // The cached object itself is returned, so callers share one FetchResult.
                result = (SeoToolsFetcher.FetchResult)cache[url];
            }

            return result;
        }

        public async override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
        {
            string url = GetUrl(model);
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("Fetch element is required for Debugger.");
            }

            var httpSettings = GetHttpSettings(model);

            SeoToolsFetcher.FetchResult fetchResult;
            try
            {
                // The wait cursor covers only the fetch; the finally block restores it on success
                // and failure alike.
                Cursor.Current = Cursors.WaitCursor;

                fetchResult = await SeoToolsFetcher.FetchAsync(url, null, httpSettings, null, CancellationToken.None, hideStatusBar: true);
            }
            catch (Exception e)
            {
                // Fetch failures are shown to the user with the innermost exception and are not
                // rethrown.
                SeoToolsUtils.Error("Failed", e: ExceptionUtils.GetInnerMostException(e));
                return;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            if (fetchResult == null)
            {
                return;
            }

            // The body is prettified before the dialog gets it, so parsers tested in the debugger
            // run against prettified text.
            fetchResult.Body = PrettifyResponse.Prettify(fetchResult.Body);

            // Passing BuildParsers, InitHeaders and ParseForDebugger as delegates lets the dialog
            // rebuild parsers from edited XML and parse again through the same code as GetResult.
            var debugger = new UIRestConnectorDebuggerController(
                new Uri(url),
                fetchResult,
                httpSettings,
                model,
                cursor,
                _parsersXmlDefinition,
                BuildParsers,
                InitHeaders,
                ParseForDebugger
            );

            debugger.ShowDialog();
        }

        ResultCell[,] ParseForDebugger(IEnumerable<AbstractParser> parsers, ResultField[] headers, SeoToolsFetcher.FetchResult fetchResult, ConnectorModel model, PageCursor cursor)
        {
            // The model is cloned, so the caller's model is not changed. Headers are excluded and
            // Fields lists every header, so all columns appear. The connector's configured fail
            // rules still apply.
            var currentModel = (ConnectorModel)model.Clone();
            ((dynamic)currentModel).ExcludeHeadersInResult = true;
            ((dynamic)currentModel).Fields = string.Join(",", headers.Select(e => e.Identifier).ToArray());
            return Parse(currentModel, fetchResult, parsers.ToArray(), _failParsers, cursor);
        }
    }
}
