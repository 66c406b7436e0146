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

namespace SeoTools.Spider
{
    public class SpiderManager
    {
        private static SpiderManager _instance;

        private readonly UISpiderController _uiController;
        private readonly List<ColumnMetadata> _columnsMetadata = new List<ColumnMetadata>();
        private readonly ColumnsControllersFactory _columnsControllersFactory = new ColumnsControllersFactory();

        /// <summary>
        /// Created on first access. Construction runs Initialize, so connector columns reflect
        /// whatever connectors are initialised at that moment.
        /// </summary>
        public static SpiderManager Instance => _instance ?? (_instance = new SpiderManager());

        private SpiderManager()
        {
            // Must run before the controller is built, so the controller receives the column lists
            // already filled.
            Initialize();
            // The same factory instance is passed for both factory parameters.
            _uiController = new UISpiderController(_columnsMetadata, _columnsControllersFactory, _columnsControllersFactory);
        }

        public async Task ShowWizardAsync()
        {
            // A null result means no settings were chosen, and no crawl is started.
            var settings = await AwaiterExtensions.AsTask(_uiController.ConfigureAsync());
            if (settings != null)
            {
                var spider = new Spider(settings);
                spider.Run();
            }
        }

        private void Initialize()
        {
            // Both collections are cleared together so that each metadata entry keeps a matching
            // factory entry with the same name.
            _columnsMetadata.Clear();
            _columnsControllersFactory.Clear();

            Add<UrlAnchorTextColumn>(Resources.Column_URL_anchor, ColumnGroups.UrlGroup, Resources.ColumnHelp_UrlAnchorText);
            Add<UrlColumn>(Resources.Column_URL, ColumnGroups.UrlGroup);
            Add<UrlDiscoveredOnColumn>(Resources.Column_discorevered_on, ColumnGroups.UrlGroup, Resources.ColumnHelp_UrlDiscoveredOn);
            Add<UrlErrorColumn>(Resources.Column_errors, ColumnGroups.UrlGroup);
            Add<UrlInternalExternalColumn>(Resources.Column_URL_internal_extenal, ColumnGroups.UrlGroup, Resources.ColumnHelp_UrlInternalExternal);
            Add<UrlLevelColumn>(Resources.Column_URL_level, ColumnGroups.UrlGroup);
            Add<UrlPropertyColumn>(Resources.Column_URL_encoded, c => new UrlPropertyController(c), ColumnGroups.UrlGroup);
            Add<UrlRelColumn>(Resources.Column_URL_rel, ColumnGroups.UrlGroup, Resources.ColumnHelp_UrlRel);
            Add<UrlTypeColumn>(Resources.Column_URL_type, ColumnGroups.UrlGroup, Resources.ColumnHelp_UrlType);

            Add<HtmlCanonicalColumn>(Resources.Column_canonical, ColumnGroups.SeoGroup);
            // H1 to H3 share one column type with different constructor arguments, so each uses an
            // explicit factory lambda instead of the new() constraint.
            Add(Resources.Column_Html_H1, () => new HtmlFirstColumn("h1", "H1", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), ColumnGroups.SeoGroup);
            Add(Resources.Column_Html_H2, () => new HtmlFirstColumn("h2", "H2", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), ColumnGroups.SeoGroup);
            Add(Resources.Column_Html_H3, () => new HtmlFirstColumn("h3", "H3", 10, 40), c => new HtmlFirstController((HtmlFirstColumn)c), ColumnGroups.SeoGroup);
            Add<HtmlMetaColumn>(Resources.Column_Html_meta, c => new HtmlMetaController(c), ColumnGroups.SeoGroup, Resources.ColumnHelp_HtmlMeta);
            AddWarnIfLength<HtmlMetaDescriptionColumn>(Resources.Column_metadescription, ColumnGroups.SeoGroup);
            AddWarnIfLength<HtmlMetaKeywordsColumn>(Resources.Column_metakeywords, ColumnGroups.SeoGroup);
            AddWarnIfLength<HtmlMetaRefreshColumn>(Resources.Column_metarefresh, ColumnGroups.SeoGroup);
            AddWarnIfLength<HtmlTitleColumn>(Resources.Column_title, ColumnGroups.SeoGroup);
            Add<LinkCountColumn>(Resources.Column_links, c => new LinkCountController(c), ColumnGroups.SeoGroup);
            Add<PageCodeSizeColumn>(Resources.Column_codesize, ColumnGroups.SeoGroup, Resources.ColumnHelp_CodeSize);
            Add<PageCodeToTextRatioColumn>(Resources.Column_codetextratio, ColumnGroups.SeoGroup, Resources.ColumnHelp_CodeToTextRatio);
            Add<PageEncodingColumn>(Resources.Column_encoding, ColumnGroups.SeoGroup);
            Add<PageSizeColumn>(Resources.Column_page_size, ColumnGroups.SeoGroup, Resources.Column_page_sizeHelp);
            Add<PageTextSizeColumn>(Resources.Column_textsize, ColumnGroups.SeoGroup, Resources.ColumnHelp_TextSize);
            Add<WordCountColumn>(Resources.Column_word_count, ColumnGroups.SeoGroup, Resources.ColumnHelp_WordCount);

            Add<CsQueryOnUrlColumn>(Resources.Column_csquery, c => new CsQueryOnUrlController(c), ColumnGroups.HttpGroup);
            Add<HttpHeaderColumn>(Resources.Column_header, c => new HttpHeaderController(c), ColumnGroups.HttpGroup, Resources.ColumnHelp_HttpHeader);
            Add<HttpStatusColumn>(Resources.Column_status, c => new HttpStatusController(c), ColumnGroups.HttpGroup, Resources.ColumnHelp_HttpStatus);
            Add<FindOnPageColumn>(Resources.Column_findonpage, c => new FindOnPageController(c), ColumnGroups.HttpGroup);
            Add<IsFoundOnPageColumn>(Resources.Column_isfouds, c => new IsFoundOnPageController(c), ColumnGroups.HttpGroup);
            Add<JsonPathOnUrlColumn>(Resources.Column_jsonpath, c => new JsonPathOnUrlController(c), ColumnGroups.HttpGroup);
            Add<RegexpFindOnUrlColumn>(Resources.Column_Regexp, c => new RegexpFindOnUrlController(c), ColumnGroups.HttpGroup);
            Add<RegexpIsMatchOnUrlColumn>(Resources.Column_isregexps, c => new RegexpIsMatchOnUrlController(c), ColumnGroups.HttpGroup);
            Add<ResponseTimeColumn>(Resources.Column_responsetime, ColumnGroups.HttpGroup, Resources.ColumnHelp_ResponseTime);
            Add<XPathOnUrlColumn>(Resources.Column_xpath, c => new XPathOnUrlController(c), ColumnGroups.HttpGroup);

            // Connector columns are appended after all built-in columns. They are read only here,
            // so connectors initialised after the singleton exists do not appear.
            ConnectorManager.Instance.Value.GetInitializedSpiderConnectors().Each(AddConnector);
        }

        /// <summary>
        /// Every registration ends here. The name is the key that links a metadata entry to its
        /// factory entry, and metadata order follows the call order above.
        /// </summary>
        private void Add(string name, Func<Column> columnFactory, Func<Column, IColumnController> controllerFactory,
            ColumnGroup group, string helpText = null)
        {
            _columnsMetadata.Add(new ColumnMetadata(name, group, helpText));
            _columnsControllersFactory.Add(name, columnFactory, controllerFactory);
        }

        private void Add<T>(string name, Func<T, IColumnController> controllerFactory, ColumnGroup group, string helpText = null) where T : Column, new()
        {
            // The cast to T always holds because the paired column factory only ever produces a
            // new T.
            Add(name, () => new T(), c => controllerFactory((T)c), group, helpText);
        }

        private void Add<T>(string name, ColumnGroup group, string helpText = null) where T : Column, new()
        {
            // Columns with no dedicated controller get the generic ColumnController.
            Add(name, (T c) => new ColumnController<T>(c), group, helpText);
        }

        /// <summary>
        /// Restricted to WarnIfLengthColumn subclasses so that WarnIfLengthController&lt;T&gt; can
        /// be used.
        /// </summary>
        private void AddWarnIfLength<T>(string name, ColumnGroup group, string helpText = null) where T : WarnIfLengthColumn, new()
        {
            Add(name, (T c) => new WarnIfLengthController<T>(c), group, helpText);
        }

        private void AddConnector(AbstractConnector connector)
        {
            // The column name is derived from the connector, and the connector's help text is
            // reused.
            Add(ConnectorColumn.GetColumnName(connector), () => new ConnectorColumn(connector), c => new ConnectorController((ConnectorColumn)c), ColumnGroups.ConnectorGroup, connector.HelpText);
        }

        /// <summary>
        /// Groups are numbered 1 to 4 in the same order they are registered in Initialize.
        /// </summary>
        private static class ColumnGroups
        {
            public static readonly ColumnGroup UrlGroup = new ColumnGroup(Resources.Group_URL, 1);
            public static readonly ColumnGroup SeoGroup = new ColumnGroup(Resources.Group_SEO, 2);
            public static readonly ColumnGroup HttpGroup = new ColumnGroup(Resources.Group_HTTP, 3);
            public static readonly ColumnGroup ConnectorGroup = new ColumnGroup(Resources.Group_Connectors, 4);
        }
    }
}
