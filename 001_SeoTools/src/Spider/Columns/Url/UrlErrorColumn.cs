/*
 * Column that reports why fetching a URL failed. It is the only column here that needs the fetch
 * to run before it is calculated.
 */
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlErrorColumn : Column
    {
        public const string ColumnName = "Url.Error";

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
            // The innermost exception is used, so the cell shows the root error's message instead
            // of an outer wrapper's. A fetch with no exception gives a null value.
            return Task.FromResult(new ColumnResult(new CellResult
            {
                Value = fetchException != null ? ExceptionUtils.GetInnerMostException(fetchException).Message : null
            }));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
