/*
 * Builds the catalogue of report columns the crawl wizard offers, and starts a crawl with whatever
 * settings the wizard returns. The private constructor fills two registries that are kept in step
 * by name. One is a metadata list of name, group and tooltip. The other is a factory that later
 * creates the column and its controller. Both go to the wizard controller, so every column is
 * registered before that controller is built. The typed helper overloads all funnel into one Add
 * method, which wraps a parameterless constructor and casts the created column back to its type
 * for the controller factory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SeoTools.Connectors;
using SeoTools.Spider.Columns;
using SeoTools.Spider.Columns.Connectors;
using SeoTools.Spider.Columns.Http;
using SeoTools.Spider.Columns.Seo;
using SeoTools.Spider.Columns.Url;
using SeoTools.Utils;

namespace SeoTools.Spider {
    public class SpiderManager {
        /// <summary>
        /// Entries are kept in registration order, and each entry's name is the key of the matching
        /// factory entry.
        /// </summary>
        private readonly List<ColumnMetadata> _columnsMetadata = new List<ColumnMetadata>();
        private readonly ColumnsControllersFactory _factory = new ColumnsControllersFactory();
        private readonly UISpiderController _controller;
        private static SpiderManager _instance;
        /// <summary>
        /// The first access runs the constructor, which runs LoadColumns and builds the wizard
        /// controller. Later accesses return the same object, so the catalogue is built once.
        /// </summary>
        public static SpiderManager Instance => _instance ?? (_instance = new SpiderManager());

        /// <summary>
        /// Shared group instances, so every column of a group refers to the same ColumnGroup
        /// object.
        /// </summary>
        private static class Groups {
            public static readonly ColumnGroup Url = new ColumnGroup("URL", 1);
            public static readonly ColumnGroup Seo = new ColumnGroup("SEO", 2);
            public static readonly ColumnGroup Http = new ColumnGroup("HTTP", 3);
            public static readonly ColumnGroup Connectors = new ColumnGroup("Connectors", 4);
        }

        /// <summary>
        /// LoadColumns must run before the controller is built, because the controller receives the
        /// already filled list and factory. The factory is passed as both of its factory arguments.
        /// </summary>
        private SpiderManager() {
            LoadColumns();
            _controller = new UISpiderController(_columnsMetadata, _factory, _factory);
        }

        /// <summary>
        /// A null result from the wizard means there is nothing to run. Otherwise a new Spider is
        /// built from the returned settings on every call, and Run is called on it.
        /// </summary>
        public async Task ShowWizardAsync() {
            var spiderSettings = await _controller.ConfigureAsync().FixSyncContext();
            if (spiderSettings != null) {
                var spider = new Spider(spiderSettings);
                spider.Run();
            }
        }

        /// <summary>
        /// Clearing both registries first keeps the list and the factory aligned, so a repeated
        /// load does not register any name twice.
        /// </summary>
        private void LoadColumns() {
            _columnsMetadata.Clear();
            _factory.Clear();

            AddDefault<UrlAnchorTextColumn>("Url.AnchorText", Groups.Url, "Anchor text of the link where url was first found.");
            AddDefault<UrlColumn>("Url", Groups.Url);
            AddDefault<UrlDiscoveredOnColumn>("Url.DiscoveredOn", Groups.Url, "Linking url where url was first found.");
            AddDefault<UrlErrorColumn>("Url.Error", Groups.Url);
            AddDefault<UrlInternalExternalColumn>("Url.Internal/External", Groups.Url, "Whether url is internal or external relative root url.");
            AddDefault<UrlLevelColumn>("Url.Level", Groups.Url);
            // Columns registered through Add with their own lambda get a dedicated controller type
            // instead of the generic ColumnController.
            Add<UrlPropertyColumn>("UrlProperty", c => new UrlPropertyController(c), Groups.Url);
            AddDefault<UrlRelColumn>("Url.Rel", Groups.Url, "Rel attribute of the link where url was first found.");
            AddDefault<UrlTypeColumn>("Url.Type", Groups.Url, "What type of link url was found through.");

            AddDefault<HtmlCanonicalColumn>("HtmlCanonical", Groups.Seo);
            // H1 to H3 share one column type, so each is built by an explicit constructor call
            // with its own name, label and two numbers. The controller factory casts the created
            // Column back to HtmlFirstColumn.
            Add("HtmlH1", () => new HtmlFirstColumn("HtmlH1", "H1", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), Groups.Seo);
            Add("HtmlH2", () => new HtmlFirstColumn("HtmlH2", "H2", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), Groups.Seo);
            Add("HtmlH3", () => new HtmlFirstColumn("HtmlH3", "H3", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), Groups.Seo);
            Add<HtmlMetaColumn>("HtmlMeta", c => new HtmlMetaController(c), Groups.Seo, "Arbitrary meta data.");
            // The constraint on AddWarnIfLength requires these four column types to derive from
            // WarnIfLengthColumn.
            AddWarnIfLength<HtmlMetaDescriptionColumn>("HtmlMetaDescription", Groups.Seo);
            AddWarnIfLength<HtmlMetaKeywordsColumn>("HtmlMetaKeywords", Groups.Seo);
            AddWarnIfLength<HtmlMetaRefreshColumn>("HtmlMetaRefresh", Groups.Seo);
            AddWarnIfLength<HtmlTitleColumn>("HtmlTitle", Groups.Seo);
            Add<LinkCountColumn>("LinkCount", c => new LinkCountController(c), Groups.Seo);
            AddDefault<PageCodeSizeColumn>("PageCodeSize", Groups.Seo, "Page code size in bytes.");
            AddDefault<PageCodeToTextRatioColumn>("PageCodeToTextRatio", Groups.Seo, "Page code to text ratio.");
            AddDefault<PageEncodingColumn>("PageEncoding", Groups.Seo);
            AddDefault<PageSizeColumn>("PageSize", Groups.Seo, "Page size in bytes.");
            AddDefault<PageTextSizeColumn>("PageTextSize", Groups.Seo, "Page text size in bytes.");
            AddDefault<WordCountColumn>("WordCount", Groups.Seo, "Number of words on a page.");

            Add<CsQueryOnUrlColumn>("CsQueryOnUrl", c => new CsQueryOnUrlController(c), Groups.Http);
            Add<HttpHeaderColumn>("HttpHeader", c => new HttpHeaderController(c), Groups.Http, "Any http header.");
            Add<HttpStatusColumn>("HttpStatus", c => new HttpStatusController(c), Groups.Http, "HTTP status code and description.");
            Add<FindOnPageColumn>("FindOnPage", c => new FindOnPageController(c), Groups.Http);
            Add<IsFoundOnPageColumn>("IsFoundOnPage", c => new IsFoundOnPageController(c), Groups.Http);
            Add<JsonPathOnUrlColumn>("JsonPathOnUrl", c => new JsonPathOnUrlController(c), Groups.Http);
            Add<RegexpFindOnUrlColumn>("RegexpFindOnUrl", c => new RegexpFindOnUrlController(c), Groups.Http);
            Add<RegexpIsMatchOnUrlColumn>("RegexpIsMatchOnUrl", c => new RegexpIsMatchOnUrlController(c), Groups.Http);
            AddDefault<ResponseTimeColumn>("ResponseTime", Groups.Http, "Number of milliseconds it takes to fetch url.");
            Add<XPathOnUrlColumn>("XPathOnUrl", c => new XPathOnUrlController(c), Groups.Http);

            // Add connectors
            var connectors = ConnectorManager.Instance.Value.GetInitializedSpiderConnectors();
            connectors.Each(connector => {
                // Each connector becomes one column, named by ConnectorColumn.GetColumnName. Both
                // factories capture the connector, and its help text becomes the tooltip.
                Add(ConnectorColumn.GetColumnName(connector),
                    () => new ConnectorColumn(connector),
                    (c) => new ConnectorController((ConnectorColumn)c),
                    Groups.Connectors,
                    connector.HelpText
                );
            });
        }

        /// <summary>
        /// Every registration ends here. The metadata entry and the factory entry are added
        /// together under the same name, which is what keeps the two registries aligned.
        /// </summary>
        void Add(string name, Func<Column> columnFactory, Func<Column, IColumnController> controllerFactory, ColumnGroup @group, string tooltip = null) {
            _columnsMetadata.Add(new ColumnMetadata(name, group, tooltip));
            _factory.Add(name, columnFactory, controllerFactory);
        }

        /// <summary>
        /// The column factory calls new TColumn(). The cast to TColumn assumes the controller
        /// factory is handed a column made by this same registration's column factory.
        /// </summary>
        void Add<TColumn>(string name, Func<TColumn, IColumnController> controlerFactory, ColumnGroup group, string tooltip = null)
            where TColumn : Column, new() {
            Add(name,
                () => new TColumn(),
                (c) => controlerFactory((TColumn)c),
                group,
                tooltip
            );
        }

        /// <summary>
        /// Registers a column with the generic ColumnController&lt;TColumn&gt; as its controller.
        /// </summary>
        void AddDefault<TColumn>(string name, ColumnGroup group, string tooltip = null) where TColumn : Column, new() {
            Add<TColumn>(name, (column) => new ColumnController<TColumn>(column), group, tooltip);
        }

        void AddWarnIfLength<TColumn>(string name, ColumnGroup group, string tooltip = null)
            where TColumn : WarnIfLengthColumn, new() {
            Add<TColumn>(name, (TColumn column) => new WarnIfLengthController<TColumn>(column), group, tooltip);
        }
    }
}
