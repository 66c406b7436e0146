/*
 * Column that gives the crawl depth recorded on each crawl item, read without fetching the page.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlLevelColumn : Column
    {
        public const string ColumnName = "Url.Level";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 10;
        }

        public override Task<ColumnResult> Calculate(
            SpiderFood food,
            SeoToolsFetcher.FetchResult fetchResult,
            System.Exception fetchException,
            System.Threading.CancellationToken cancelToken)
        {
            // Level is placed in the cell as it is, with no formatting or conversion.
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.Level
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
