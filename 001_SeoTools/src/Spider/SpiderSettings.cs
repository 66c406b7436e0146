/*
 * Carries the crawl choices that the wizard collects and the Spider runs with, starting from fixed
 * defaults. The concrete list of Column objects also serves ISpiderSettings as IColumn values,
 * through an explicit implementation over the same list.
 */
using System.Collections.Generic;
using SeoTools.Spider.Columns;
using SeoTools.Utils;

namespace SeoTools.Spider {
    public class SpiderSettings : ISpiderSettings {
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
        IEnumerable<IColumn> ISpiderSettings.SelectedColumns => SelectedColumns;

        /// <summary>
        /// The defaults are spider mode, at most 100 total at depth 1, external links ignored, an
        /// empty list path and workbook address, and null HTTP settings and filters. Only a true
        /// defaultConfig preselects the URL column. The start address depends on the debug setting.
        /// </summary>
        public SpiderSettings(bool defaultConfig = false) {
            ReportName = "Spider";
            CurrentMode = SpiderMode.Spider;
            Url = SeoToolsSettings.Instance.DebugMode ? "https://crawl-demo.example" : "https://";
            SearchTotal = 100;
            SearchDepth = 1;
            IgnoreExternalLinks = true;
            ListPath = "";
            WorkbookAddress = "";
            SelectedColumns = new List<Column>();
            HttpSettings = null;
            IncludeFilters = null;
            ExcludeFilters = null;
            if (defaultConfig) {
                SelectedColumns.Add(new Columns.Url.UrlColumn());
            }
        }
    }
}
