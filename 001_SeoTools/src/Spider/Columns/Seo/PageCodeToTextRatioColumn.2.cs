using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    public class PageCodeToTextRatioColumn : Column
    {
        public const string ColumnName = "PageCodeToTextRatio";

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

                // Despite the column name, this is text divided by markup; 2,500 text bytes in a
                // 10,000-byte body give 2,500 / 7,500 ≈ 0.33. The double cast keeps the fraction
                // instead of an integer quotient of 0.
                cell.Value = (double)textSize / (size - textSize);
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
