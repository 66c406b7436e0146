using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Reports the fetch's ResponseTime for each page.
    /// </summary>
    public class ResponseTimeColumn : Column
    {
        public const string ColumnName = "ResponseTime";
        public override string Name => "ResponseTime";

        public override int GetWidth()
        {
            return 25;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
        {
            long? result;
            // Unlike the other columns, this one ignores fetchException and checks only for a
            // fetch result. Without a result it shows the fetch error value.
            if (fetchResult != null)
                result = fetchResult.ResponseTime;
            else
                result = null;
            return Task.FromResult(new ColumnResult(result.HasValue ? new CellResult {Value = result} : new CellResult {Error = SeoToolsConfig.ERROR_EXCEPTION}));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
