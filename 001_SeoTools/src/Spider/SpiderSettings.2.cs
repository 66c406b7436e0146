using SeoTools.Spider.Columns;
using SeoTools.Spider.Columns.Url;
using SeoTools.Utils;
using System.Collections.Generic;

namespace SeoTools.Spider
{
    public class SpiderSettings : ISpiderSettings
    {
        public SpiderMode CurrentMode { get; set; }

        public List<Filter> ExcludeFilters { get; set; }
        public HttpSettings HttpSettings { get; set; }
        public bool IgnoreExternalLinks { get; set; }
        public List<Filter> IncludeFilters { get; set; }
        public string ListPath { get; set; }

        public string WorkbookAddress { get; set; }

        public string ReportName { get; set; }

        public List<Column> SelectedColumns { get; set; }

        public int? SearchDepth { get; set; }

        public int? SearchTotal { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Exposes the same list to the interface as IColumn items.
        /// </summary>
        IEnumerable<IColumn> ISpiderSettings.SelectedColumns => SelectedColumns;

        /// <summary>
        /// With fast set, SelectedColumns starts empty instead of holding a UrlColumn.
        /// </summary>
        public SpiderSettings(bool fast = false)
        {
            // Paths default to empty strings, while filters and HTTP settings stay null.
            ListPath = "";
            WorkbookAddress = "";
            HttpSettings = null;
            // The default start URL depends on debug mode.
            Url = SeoToolsSettings.Instance.DebugMode ? "http://crawler.example" : "https://docs.crawler.example";
            IncludeFilters = null;
            ExcludeFilters = null;
            CurrentMode = SpiderMode.Spider;
            SearchTotal = 100;
            SearchDepth = 1;
            SelectedColumns = new List<Column>();
            if (!fast) SelectedColumns.Add(new UrlColumn());
            IgnoreExternalLinks = true;
            ReportName = "Spider";
        }
    }
}
