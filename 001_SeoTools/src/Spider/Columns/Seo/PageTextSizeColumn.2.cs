using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    public class PageTextSizeColumn : Column
    {
        public const string ColumnName = "PageTextSize";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 25;
        }

        /// <summary>
        /// Reports the page's text size, measured with the same encoding the other size columns
        /// use.
        /// </summary>
        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            CellResult cell;

            if (fetchResult != null)
            {
                cell = new CellResult()
                {
                    Value = HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding)
                };
            }
            else
            {
                cell = new CellResult();
                cell.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }

            return Task.FromResult(new ColumnResult(cell));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
