/*
 * Column that labels each URL as internal or external, using the crawl item's flag and needing no
 * fetch.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlInternalExternalColumn : Column
    {
        public const string ColumnName = "Url.Internal/External";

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
            // There are exactly two outcomes, and the labels are fixed strings, so anything that
            // reads this column can compare against them.
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.IsInternal ? "Internal" : "External"
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
