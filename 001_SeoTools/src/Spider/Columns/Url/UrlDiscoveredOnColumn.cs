/*
 * Column that shows the page on which the crawler found each URL. It reads this from the crawl
 * item and needs no fetch.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlDiscoveredOnColumn : Column
    {
        public const string ColumnName = "Url.DiscoveredOn";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 25;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            // When DiscoveredOn is null, the null-conditional gives null, and the cell carries a
            // not-found error instead of a value.
            string url = food.DiscoveredOn?.AbsoluteUri;
            var cell = url != null
                ? new CellResult { Value = url }
                : new CellResult { Error = SeoToolsConfig.ERROR_VALUE_NOT_FOUND };
            return Task.FromResult(new ColumnResult(cell));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
