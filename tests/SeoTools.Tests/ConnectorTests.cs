using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ExcelDna.Integration;
using SeoTools.Connectors;
using SeoTools.UI.TaskPaneWizard;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class ConnectorTests
    {
        // A suite's <Column> element names its converter and options; the field built from it
        // turns the text an API returns into the cell value, on a system whose decimal mark is a
        // comma.
        [Theory]
        [InlineData("<Column Id='a' Converter='double' />", "50%", 0.5)]
        [InlineData("<Column Id='a' Converter='double' />", "3,5", 3.5)]
        [InlineData("<Column Id='a' Converter='double' />", "--", 0.0)]
        [InlineData("<Column Id='a' Converter='double' Converter.SourceFormat='Micro' />", "2500000", 2.5)]
        [InlineData("<Column Id='a' Converter='int' />", "1,234", 1234L)]
        [InlineData("<Column Id='a' Converter='integer' />", "13k", 13000L)]
        [InlineData("<Column Id='a' Converter='long' />", "2M", 2000000L)]
        [InlineData("<Column Id='a' Converter='int' />", "1.5K", 1500L)]
        [InlineData("<Column Id='a' Converter='int' />", "abc", 0L)]
        [InlineData("<Column Id='a' Converter='bool' />", " Yes ", true)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIf='Y; ja' />", "yes", false)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIfBit='4' />", "6", true)]
        [InlineData("<Column Id='a' Converter='bool' Converter.TrueIfBit='4' />", "3", false)]
        [InlineData("<Column Id='a' Converter='auto' />", "FALSE", false)]
        [InlineData("<Column Id='a' Converter='auto' />", "42", 42)]
        [InlineData("<Column Id='a' Converter='auto' />", "3,5", 3.5)]
        [InlineData("<Column Id='a' Converter='auto' Converter.SourceFormat='micro' />", "2500000", 2.5)]
        [InlineData("<Column Id='a' Converter='auto' />", "n/a", "n/a")]
        [InlineData("<Column Id='a' />", " as is ", "as is")]
        public void ColumnConvertersTurnApiTextIntoCellValues(string column, string text, object expected)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var field = ResultField.Build(XElement.Parse(column));
                Assert.Equal(expected, field.Converter.Convert(text, field.Identifier).Value);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DateColumnsReadUnixTimesAndPatternsAndGiveAnErrorForOtherText()
        {
            var unix = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' Converter.SourceFormat='Unix' Converter.ResultFormat='yyyy-mm-dd' />"));
            var cell = unix.Converter.Convert("86400", "d");
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), ((DateTime)cell.Value).ToUniversalTime());
            Assert.Equal("yyyy-mm-dd", cell.NumberFormat);

            var exact = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' Converter.SourceFormat='dd/MM/yyyy' />"));
            Assert.Equal(new DateTime(2024, 3, 31), exact.Converter.Convert("31/03/2024", "d").Value);

            var free = ResultField.Build(XElement.Parse("<Column Id='d' Converter='datetime' />"));
            Assert.Equal(ExcelDna.Integration.ExcelError.ExcelErrorValue, free.Converter.Convert("not a date", "d").Value);
        }

        [Fact]
        public void DoubleColumnNamesTheFieldWhenTheTextIsNoNumber()
        {
            var field = ResultField.Build(XElement.Parse("<Column Id='price' Converter='double' />"));
            var ex = Assert.Throws<Exception>(() => field.Converter.Convert("ten", field.Identifier));
            Assert.Equal("Invalid Double converter (Id: price)", ex.Message);
        }

        // What =Connector("Suite.Connector", …) runs once its licence check has passed (the
        // connector is not sponsored): the connector comes from the suites the start loaded from
        // the connectors folder, and each page of its answer joins one grid.
        static async Task<object[,]> RunConnector(string name, params object[] args)
        {
            var connector = ConnectorManager.Instance.Value.GetInitializedConnector(name);
            Assert.True(connector.RequirePro);
            var values = connector.ValidateArgs(args.Concat(Enumerable.Repeat((object)null, 21 - args.Length)).ToArray());
            Assert.True(connector.Suite.ValidateSettings());
            var cursor = connector.Paging?.GetPageCursor();
            Assert.True(await connector.Suite.Authenticate(new CancellationTokenSource()));
            var grids = new List<ResultCell[,]>();
            do
            {
                var page = await connector.GetResult(values, false, cursor, null, CancellationToken.None);
                if (page == null) break;
                if (page.Length > 0) grids.Add(page);
            } while (cursor != null && cursor.IncrPage());
            return TaskPaneWizardUtils.ConvertToObjectArray(grids, null, false);
        }

        // Writes a suite into the connectors folder the settings point at and loads the folder again.
        static void InstallSuite(string id, string connectors)
        {
            var folder = ConnectorManager.Instance.Value.WizardConnectors.Directory;
            File.WriteAllText(Path.Combine(folder, id + ".xml"), $"<Suite Id='{id}'>{connectors}</Suite>");
            ConnectorManager.Instance.Value.Init();
        }

        [Fact]
        public async Task ARestConnectorReturnsTheGridParsedFromItsApi()
        {
            using (var server = new LocalServer().Page("items", "{\"items\":[{\"name\":\"a\",\"n\":1},{\"name\":\"b\",\"n\":2}]}", "application/json"))
            {
                InstallSuite("Local", $@"<RestConnector Id='Items'><Parameters><Text Id='q' /></Parameters>
                    <Fetch Url='{server.Url("items")}?q=@Model.q' />
                    <Parse><JsonPath Expr='$.items[*]'><JsonPath Id='Name' Expr='$.name' /><JsonPath Id='N' Expr='$.n' Converter='int' /></JsonPath></Parse></RestConnector>");
                var grid = await RunConnector("Local.Items", "x", "Name,N", false);
                Assert.Equal(new object[,] { { "Name", "N" }, { "a", 1L }, { "b", 2L } }, grid);
            }
        }

        // Suites load from the connectors folder and from each folder the settings list (the
        // connectors folder listed there is not read twice); of two suites with one id, the
        // connectors folder's wins.
        [Fact]
        public void SuitesOfTheConnectorsFolderWinOverListedFolders()
        {
            var manager = ConnectorManager.Instance.Value;
            var folder = Path.Combine(Path.GetTempPath(), "suites-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.xml"), "<Suite Id='Shared' Title='Listed' />");
            File.WriteAllText(Path.Combine(folder, "b.xml"), "<Suite Id='OnlyListed' />");
            File.WriteAllText(Path.Combine(manager.WizardConnectors.Directory, "Shared.xml"), "<Suite Id='Shared' Title='Installed' />");
            var paths = new XElement("Paths", new XElement("Path", folder), new XElement("Path", manager.WizardConnectors.Directory));
            SeoToolsSettings.Instance.Connectors.Add(paths);
            try
            {
                manager.Init();
                Assert.Equal("Installed", manager.Suites["Shared"].Title);
                Assert.True(manager.Suites.ContainsKey("OnlyListed"));
                Assert.Equal(1, manager.PathConnectors.Suites.Count(s => s.Identifier == "Shared"));
            }
            finally
            {
                paths.Remove();
                File.Delete(Path.Combine(manager.WizardConnectors.Directory, "Shared.xml"));
                manager.Init();
            }
        }

        // =Connector is registered free (its own check guards non-sponsored connectors); a name no
        // suite holds gives the error rules' value.
        [Fact]
        public void TheConnectorFunctionGivesAnErrorForAConnectorNotInstalled()
        {
            Assert.Equal(ExcelError.ExcelErrorValue, AddInHost.Calculate("Connector", "Nowhere.Nothing"));
        }

        // The connector wizard saves its view's values under a name in the settings and loads
        // them back over other values.
        [Fact]
        public void TheConnectorWizardSavesAndLoadsANamedConfiguration()
        {
            InstallSuite("Saved", "<RestConnector Id='Items'><Parameters><Text Id='q' /></Parameters><Fetch Url='http://127.0.0.1:9/' /><Parse><JsonPath Id='V' Expr='$.v' /></Parse></RestConnector>");
            var wizard = new ConnectorWizard();
            wizard.Init(ConnectorManager.Instance.Value.GetInitializedConnector("Saved.Items").Suite);
            wizard.Init();
            var view = wizard.Views.Single();
            var storage = new TaskPaneWizardConfigurationStorage();

            view.Parameters[0].SetValues(new object[] { "kept" });
            wizard.Transpose = true;
            storage.Save(wizard, view, "mine");
            view.Parameters[0].SetValues(new object[] { "changed" });
            wizard.Transpose = false;

            Assert.Equal(new[] { "mine" }, storage.GetConfigurations(wizard, view));
            storage.Load(wizard, view, 0);
            Assert.Equal(new object[] { "kept" }, view.GetValues());
            Assert.True(wizard.Transpose);
            Assert.Contains("Name=\"mine\"", File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".config", "SeoTools", "SeoTools.config.xml")));
        }

        // Behind the pane's licence check, the connector wizard in formula mode inserts its
        // =Connector formula into the active cell (its numbers in the formula's own notation, on a
        // system whose decimal mark is a comma), and reads that cell's formula back into its
        // parameters; another connector's formula is not its own.
        [Fact]
        public void TheConnectorWizardInsertsItsFormulaAndReadsItBackFromTheActiveCell()
        {
            InstallSuite("Inserted", "<RestConnector Id='Items'><Parameters><Text Id='q' /><Number Id='n' /></Parameters><Fetch Url='http://127.0.0.1:9/' /><Parse><JsonPath Id='V' Expr='$.v' /></Parse></RestConnector>");
            var wizard = new ConnectorWizard();
            wizard.Init(ConnectorManager.Instance.Value.GetInitializedConnector("Inserted.Items").Suite);
            wizard.Init();
            wizard.CurrentView = wizard.Views.Single();
            var app = (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;
            app.Workbooks.Add();
            app.Range["B2"].Select();

            wizard.CurrentView.Parameters[0].SetValues(new object[] { "from pane" });
            wizard.CurrentView.Parameters[1].SetValues(new object[] { 2.5 });
            wizard.ValuesMode = false;
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { wizard.Insert(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal("=Connector(\"Inserted.Items\",\"from pane\",2.5)", app.Range["B2"].Formula);

            wizard.Reset();
            wizard.ReadFromCurrentCellFormula();
            Assert.Equal(new object[] { "from pane", 2.5 }, wizard.CurrentView.GetValues());
            Assert.True(wizard.FormulaMode);
            Assert.Null(wizard.CurrentView.ReadFormula("=Connector(\"Other.Items\",\"x\")", out _, out _));
        }

        // REST paging: the Paging parsers read the next-page value from each answer; an empty one
        // stops, and the pages join one grid.
        [Fact]
        public async Task RestPagingFetchesPagesUntilTheNextValueIsEmpty()
        {
            using (var server = new LocalServer()
                .Page("page0", "{\"next\":\"1\",\"items\":[{\"name\":\"a\"},{\"name\":\"b\"}]}", "application/json")
                .Page("page1", "{\"next\":\"\",\"items\":[{\"name\":\"c\"},{\"name\":\"d\"}]}", "application/json")
                .Page("page2", "{\"next\":\"\",\"items\":[{\"name\":\"e\"},{\"name\":\"f\"}]}", "application/json"))
            {
                InstallSuite("Paged", $@"<RestConnector Id='Items'>
                    <Fetch Url='{server.BaseUrl}page@(Model.PageCursor.Page)' />
                    <Paging PageSize='2'><Parse><JsonPath Id='next' Expr='$.next' /></Parse></Paging>
                    <Parse><JsonPath Expr='$.items[*]'><JsonPath Id='Name' Expr='$.name' /></JsonPath></Parse></RestConnector>");
                var grid = await RunConnector("Paged.Items");
                Assert.Equal(new object[,] { { "a" }, { "b" }, { "c" }, { "d" } }, grid);
                Assert.Equal(2, server.Requests);
            }
        }

        // Batch paging: one request per line of the batch parameter, the answers joined in order.
        [Fact]
        public async Task BatchPagingFetchesOncePerLineOfItsParameter()
        {
            using (var server = new LocalServer()
                .Page("one", "{\"v\":\"1\"}", "application/json")
                .Page("two", "{\"v\":\"2\"}", "application/json"))
            {
                InstallSuite("Batched", $@"<RestConnector Id='Items'><Parameters><Text Id='q' /></Parameters>
                    <Fetch Url='{server.BaseUrl}@Model.q' /><Batch Parameter='q' />
                    <Parse><JsonPath Id='V' Expr='$.v' /></Parse></RestConnector>");
                var grid = await RunConnector("Batched.Items", "one\ntwo");
                Assert.Equal(new object[,] { { "1" }, { "2" } }, grid);
                Assert.Equal(2, server.Requests);
            }
        }

        // The Fail rules on an answer that holds an error: the message rule fails with its text, the
        // empty rule gives no rows, the retry rule fetches again and then fails.
        [Theory]
        [InlineData("Fail.Message='API said: {0}'", "API said: quota", 1)]
        [InlineData("Fail.Action='EmptyResult'", null, 1)]
        [InlineData("Fail.Action='Retry' Fail.RetryTimes='2' Fail.RetryAfter='1'", "Failed to retrieve values.", 3)]
        public async Task FailRulesTurnAnErrorAnswerIntoAMessageNoRowsOrRetries(string rule, string message, int requests)
        {
            using (var server = new LocalServer().Page("err", "{\"error\":\"quota\",\"items\":[]}", "application/json"))
            {
                InstallSuite("Failing", $@"<RestConnector Id='Items'><Fetch Url='{server.Url("err")}' />
                    <Fail><JsonPath Expr='$.error' {rule} /></Fail>
                    <Parse><JsonPath Expr='$.items[*]'><JsonPath Id='Name' Expr='$.name' /></JsonPath></Parse></RestConnector>");
                if (message == null)
                    Assert.Equal(0, (await RunConnector("Failing.Items")).Length);
                else
                    Assert.Equal(message, (await Assert.ThrowsAsync<Exception>(() => RunConnector("Failing.Items"))).Message);
                Assert.Equal(requests, server.Requests);
            }
        }

        // Each parser kind of a REST connector on the answer it reads, and a value the answer lacks
        // (its default error); a grid is written as rows joined by ";" of cells joined by ",".
        [Theory]
        [InlineData("<html><body><li>a</li><li>b</li></body></html>", "<XPath Expr='//li'><XPath Id='Item' Expr='.' /></XPath>", "a;b")]
        [InlineData("{\"list\":{\"v\":\"x\"}}", "<XPath Id='V' Expr='//list/v' />", "x")]
        [InlineData("[{\"v\":\"x\"},{\"v\":\"y\"}]", "<XPath Expr='//item/v'><XPath Id='V' Expr='.' /></XPath>", "x;y")]
        [InlineData("id=7 id=8", "<Regex Expr='(id=\\d+)'><Regex Id='N' Expr='(\\d+)' /></Regex>", "7;8")]
        [InlineData("name;n\na;1\nb;2", "<Csv><Field Id='n' /><Field Id='name' /></Csv>", "n,name;1,a;2,b")]
        [InlineData("<th>x</th><th>y</th><td>1</td><td>2</td><td>3</td><td>4</td>", "<Table><XPath Id='Headers' Expr='//th'><XPath Id='H' Expr='.' /></XPath><XPath Id='Cells' Expr='//td'><XPath Id='C' Expr='.' /></XPath></Table>", "x,y;1,2;3,4")]
        [InlineData("{}", "<Header Id='Type' Name='Content-Type' />", "application/json")]
        [InlineData("{\"a\":2}", "<Compute Id='Twice' Expr='@(Model.a * 2)'><JsonPath Id='a' Expr='$.a' Converter='int' /></Compute>", "4")]
        [InlineData("{\"a\":\"z\"}", "<Try Id='V'><JsonPath Id='V' Expr='$.a' Converter='datetime' /><JsonPath Id='V' Expr='$.a' /></Try>", "z")]
        [InlineData("{\"a\":\"q\"}", "<Array Id='A' Expr='@{ Model.ArrayParser.Array = new string[,] { { Model.a, \"r\" } }; }'><JsonPath Id='a' Expr='$.a' /></Array>", "q,r")]
        [InlineData("{\"a\":1}", "<JsonPath Id='V' Expr='$.b' DefaultValue='#N/A' />", "ExcelErrorNA")]
        [InlineData("{\"a\":1}", "<JsonPath Id='V' Expr='$.b' />", "ExcelErrorNull")]
        public async Task ParsersReadTheirPartOfTheAnswer(string body, string parse, string expected)
        {
            using (var server = new LocalServer().Page("answer", body, body.StartsWith("{") ? "application/json" : "text/html"))
            {
                InstallSuite("Parsers", $"<RestConnector Id='P'><Fetch Url='{server.Url("answer")}' /><Parse>{parse}</Parse></RestConnector>");
                var connector = ConnectorManager.Instance.Value.GetInitializedConnector("Parsers.P");
                // As the wizard's formula passes them: every field, headers included.
                var args = connector.Parameters.Select(p => p.Identifier == "Fields" ? string.Join(",", connector.GetHeaders().Select(h => h.Identifier)) : (object)false).ToArray();
                var grid = await RunConnector("Parsers.P", args);
                Assert.Equal(expected, string.Join(";", Enumerable.Range(0, grid.GetLength(0))
                    .Select(r => string.Join(",", Enumerable.Range(0, grid.GetLength(1)).Select(c => grid[r, c])))));
            }
        }

        // The connector directory against a directory served on 127.0.0.1, named in the
        // settings' Connectors/@Api: a revision installs into the connectors folder, a newer
        // revision shows as an update and replaces it, and removing deletes it.
        [Fact]
        public async Task TheDirectoryInstallsUpdatesAndRemovesASuite()
        {
            string Suite(string title) => $"<Suite Id='Dir'><RestConnector Id='C' Title='{title}'><Fetch Url='http://127.0.0.1:9/' /><Parse><Regex Id='X' Expr='.' /></Parse></RestConnector></Suite>";
            using (var server = new LocalServer()
                .Page("versions", "[]", "application/json")
                .Page("versions/latest", "[{\"SuiteId\":\"Dir\",\"RevisionHash\":\"h2\",\"RevisionNumber\":2}]", "application/json")
                .Page("suites/Dir/revisions/h1", Suite("First"), "text/xml")
                .Page("suites/Dir/revisions/h2", Suite("Second"), "text/xml"))
            {
                SeoToolsSettings.Instance.Connectors.SetAttributeValue("Api", server.BaseUrl);
                // The ribbon read the API URL at the start; a reload of the saved settings reads it anew.
                SeoToolsSettings.Instance.Save();
                SeoToolsSettings.Instance.Init();
                var repository = new SeoTools.Connectors.Wizard.WizardConnectorRepository();
                await repository.Initialize();
                var suite = new SeoTools.Connectors.Wizard.WizardSuite { Suite = new SeoToolsConnectorApi.Common.Suite { Id = "Dir" } };
                var manager = ConnectorManager.Instance.Value;

                await repository.Install(suite, new SeoToolsConnectorApi.Common.Revision { Number = 1, Hash = "h1" });
                Assert.Equal("First", manager.Connectors["Dir.C"].Title);
                Assert.Equal(1, await repository.GetUpdatedCount());

                await repository.Install(suite, new SeoToolsConnectorApi.Common.Revision { Number = 2, Hash = "h2" });
                Assert.Equal("Second", manager.Connectors["Dir.C"].Title);
                Assert.Equal(0, await repository.GetUpdatedCount());

                repository.Remove("Dir");
                Assert.False(manager.Suites.ContainsKey("Dir"));
                Assert.False(File.Exists(Path.Combine(manager.WizardConnectors.Directory, "Dir.xml")));
            }
        }

        // CheckBacklink (gated, called behind the check): a link to the base URL is found, a
        // pattern the anchor text misses is named, and a missing URL gives its error text.
        [Fact]
        public async Task CheckBacklinkFindsTheLinkAndItsAnchorText()
        {
            using (var server = new LocalServer().Page("page", "<html><body><a href='http://site.example/'>Best tools</a></body></html>"))
            {
                Assert.Equal("Link found", await SeoToolsFunctions.CheckBacklinkAsync(server.Url("page"), "http://site.example", "best*", false, CancellationToken.None));
                Assert.Equal("Anchor text mismatch: \"Best tools\"", await SeoToolsFunctions.CheckBacklinkAsync(server.Url("page"), "http://site.example", "other*", false, CancellationToken.None));
                Assert.StartsWith("#ERROR: ", (string)await SeoToolsFunctions.CheckBacklinkAsync("", "http://site.example", null, false, CancellationToken.None));
            }
        }

        // The ribbon's Image Properties pane: the suite in the Functions resource gives the
        // image URL, then the Fields list and "Exclude headers in result" the connector adds, which
        // are the function's selector and asImages; with the wizard's default values it returns the
        // checked properties under their headers.
        [Fact]
        public async Task TheImagePropertiesPaneReturnsTheCheckedPropertiesOfAnImage()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new System.Drawing.Bitmap(3, 2))
                bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            try
            {
                var connector = FunctionConnectorManager.Instance.Get("ImageProperties").GetInitializedConnector("ImageProperties");
                connector.Parameters.ForEach(p => p.Reset());
                connector.Parameters[0].SetValues(new object[] { new Uri(file).AbsoluteUri });
                var values = connector.Parameters.SelectMany(p => p.GetValues()).ToArray();
                var cells = await connector.GetResult(values, false, null, null, CancellationToken.None);
                Assert.Equal(new object[,] { { "Width", "Height", "FileSize", "FileType" }, { 3, 2, new FileInfo(file).Length, "png" } },
                    TaskPaneWizardUtils.ConvertToObjectArray(cells));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
