/*
 * Column that shows what type of link each URL was found through (Root for the start URL, Link
 * for links and list or workbook entries). The value comes from the crawl item, so no fetch is
 * needed.
 */
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlTypeColumn : Column
    {
        public const string ColumnName = "Url.Type";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 15;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = food.Type.ToString()
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return false;
        }
    }
}
