/*
 * Column that shows the rel attribute of the link through which the crawler found each URL. The
 * value comes from the crawl item, so no fetch is needed.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlRelColumn : Column
    {
        public const string ColumnName = "Url.Rel";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 15;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.Rel
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
