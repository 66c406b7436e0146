using System.Collections.Generic;
using SeoTools.Spider.Columns;
using SeoTools.Utils;

namespace SeoTools.Spider
{
    public interface ISpiderSettings
    {
        SpiderMode CurrentMode { get; set; }

        List<Filter> ExcludeFilters { get; set; }

        HttpSettings HttpSettings { get; set; }

        bool IgnoreExternalLinks { get; set; }

        List<Filter> IncludeFilters { get; set; }

        string ListPath { get; set; }

        string WorkbookAddress { get; set; }

        string ReportName { get; set; }

        /// <summary>
        /// Nullable, so an unset limit is distinct from zero.
        /// </summary>
        int? SearchDepth { get; set; }

        int? SearchTotal { get; set; }

        /// <summary>
        /// Read-only here; the column set cannot be replaced through this interface.
        /// </summary>
        IEnumerable<IColumn> SelectedColumns { get; }

        string Url { get; set; }
    }
}
