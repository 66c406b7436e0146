/*
 * Column that outputs each crawled URL in absolute form, read from the crawl item without fetching
 * the page. Nothing is awaited, so the cell is returned as an already finished task.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlColumn : Column
    {
        public const string ColumnName = "Url";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 50;
        }

        public override Task<ColumnResult> Calculate(
            SpiderFood food,
            SeoToolsFetcher.FetchResult fetchResult,
            System.Exception fetchException,
            System.Threading.CancellationToken cancelToken)
        {
            // AbsoluteUri gives the whole address, including scheme and host, not just a path.
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.Url.AbsoluteUri
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
