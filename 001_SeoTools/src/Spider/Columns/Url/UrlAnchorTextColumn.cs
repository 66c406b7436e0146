/*
 * Column that shows the link text the crawler recorded for each URL. The text is copied straight
 * from the crawl item, so no fetch is needed and NeedsFetchToCalculate returns false. The result
 * is already known, so it is wrapped with Task.FromResult.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlAnchorTextColumn : Column
    {
        public const string ColumnName = "Url.AnchorText";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 25;
        }

        public override Task<ColumnResult> Calculate(
            SpiderFood food,
            SeoToolsFetcher.FetchResult fetchResult,
            System.Exception fetchException,
            System.Threading.CancellationToken cancelToken)
        {
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.AnchorText
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
