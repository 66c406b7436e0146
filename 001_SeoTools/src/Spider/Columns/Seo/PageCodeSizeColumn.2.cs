using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// Reports how many bytes of the page are markup rather than text.
    /// </summary>
    public class PageCodeSizeColumn : Column
    {
        public const string ColumnName = "PageCodeSize";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 25;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            CellResult cell = new CellResult();

            if (fetchResult != null)
            {
                var size = fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
                var textSize = HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);

                // Markup size is the encoded body minus its text, both measured with the page's
                // encoding; a 10,000-byte body with 2,500 bytes of text gives 7,500.
                cell.Value = (size - textSize);
            }
            else
            {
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
