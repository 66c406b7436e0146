/*
 * Backs a modal WPF window for trying out response parsing. The constructor copies the request,
 * the response body and the parser XML into a bindable model, and the window's parse command calls
 * ExecuteParse. That method rebuilds the parsers from the XML and body as the user has edited
 * them, runs them through the three caller-supplied delegates and shows the cells as a DataTable.
 * The FetchResult, ConnectorModel and PageCursor are the caller's own objects, so a test parse
 * writes into them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors.Parsers;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;
using SeoToolsUI.Connectors;
using SeoToolsUI.MVVM;

namespace SeoTools.Connectors.UI
{
    public class UIRestConnectorDebuggerController : IWindowController
    {
        /// <summary>
        /// Supplied by the caller. ExecuteParse calls BuildParsers, then GetHeaders, then Parse,
        /// and feeds each one the result of the step before.
        /// </summary>
        public ParseDelegate Parse { get; set; }
        public BuildParsersDelegate BuildParsers { get; set; }
        public GetHeadersDelegate GetHeaders { get; set; }

        public ConnectorModel Model { get; set; }
        public PageCursor PageCursor { get; set; }
        public FetchResult FetchResult { get; set; }

        private UIRestConnectorDebuggerModel UIModel { get; }
        private UIRestConnectorDebuggerWindow View { get; }

        public UIRestConnectorDebuggerController(
            Uri url,
            FetchResult fetchResult,
            HttpSettings httpSettings,
            ConnectorModel connectorModel,
            PageCursor cursor,
            string parsersXml,
            BuildParsersDelegate buildParsers,
            GetHeadersDelegate getHeaders,
            ParseDelegate parse)
        {
            BuildParsers = buildParsers;
            GetHeaders = getHeaders;
            Parse = parse;
            Model = connectorModel;
            PageCursor = cursor;
            FetchResult = fetchResult;

            // The command handed to the model is the only path into ExecuteParse, so parsing runs
            // only when the user triggers it from the window.
            UIModel = new UIRestConnectorDebuggerModel(
               new DelegateCommand((_) => { ExecuteParse(); }))
            {
                ResponseBody = fetchResult.Body,
                ResponseParser = parsersXml,
                RequestUrl = url,
                RequestBody = httpSettings.RequestBody,
                RequestForm = httpSettings.RequestForm != null ? string.Join(Environment.NewLine, httpSettings.RequestForm.AllKeys.Select((key) => key + ": " + httpSettings.RequestForm[key])) : string.Empty,
                RequestHeaders = new ObservableCollection<HeaderModel>(httpSettings.RequestHeaders?.AllKeys.Cast<string>().Select((name) => new HeaderModel()
                {
                    Name = name,
                    Value = httpSettings.RequestHeaders[name]
                }) ?? Enumerable.Empty<HeaderModel>())
            };
            View = new UIRestConnectorDebuggerWindow()
            {
                DataContext = UIModel
            };
        }

        public void ShowDialog()
        {
            WindowFactory.SetupWindow(GetWindow()).ShowDialog();
        }

        private void ExecuteParse()
        {
            try
            {
                // The parser XML is read from the edited text on every run, so edits take effect
                // without reopening the window. Malformed XML throws and ends up in the alert
                // below.
                var xml = XElement.Parse(UIModel.ResponseParser);
                var parsers = BuildParsers(xml).ToArray();
                var headers = GetHeaders(parsers);

                // The edited body overwrites the caller's FetchResult body before parsing, and
                // that change stays in the object after the window closes.
                FetchResult.Body = UIModel.ResponseBody;
                var results = Parse(parsers, headers, FetchResult, Model, PageCursor);

                // Reset after every run so that the cursor's row count starts from zero on the
                // next test parse.
                if (PageCursor != null)
                    PageCursor.FetchedRows = 0;

                var resultsDataTable = new DataTable();

                // Columns follow the header titles in order, so cell j of a result row lands in
                // header j's column. Duplicate titles make Add throw, and the catch reports it.
                foreach (var header in headers)
                    resultsDataTable.Columns.Add(header.Title);

                var height = results.GetLength(0);
                var width = results.GetLength(1);
                for (int i = 0; i < height; i++)
                {
                    var dataRow = resultsDataTable.NewRow();

                    for (int j = 0; j < width; j++)
                        dataRow[j] = results[i, j]?.Value;

                    resultsDataTable.Rows.Add(dataRow);
                }

                // The previous table is disposed before the new one is bound.
                UIModel.Results?.Dispose();
                UIModel.Results = resultsDataTable;
            }
            catch (Exception e)
            {
                // Any failure, from XML syntax to a parser error, is shown as a message, and the
                // window stays open.
                SeoToolsUtils.Alert(e.Message, "Debugger Exception");
            }
        }

        public delegate IEnumerable<AbstractParser> BuildParsersDelegate(XElement xElement);
        public delegate ResultField[] GetHeadersDelegate(IEnumerable<AbstractParser> parsers);
        public delegate ResultCell[,] ParseDelegate(IEnumerable<AbstractParser> parsers, ResultField[] headers, FetchResult fetchResult, ConnectorModel model, PageCursor cursor);

        public System.Windows.Window GetWindow()
        {
            return View;
        }
    }
}
