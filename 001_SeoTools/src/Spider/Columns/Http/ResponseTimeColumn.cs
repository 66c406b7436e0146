/*
 * Reports how long the fetch of each page took, taken from fetchResult.ResponseTime.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Http
{
    public class ResponseTimeColumn : Column
    {
        public const string ColumnName = "ResponseTime";

        public override string Name { get { return ColumnName; } }

        public override int GetWidth() { return 25; }

        public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            // A missing fetch result or missing response time gives the exception error;
            // fetchException itself is not checked.
            return Task.FromResult(new ColumnResult(
                (fetchResult?.ResponseTime == null) ? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } : new CellResult { Value = fetchResult?.ResponseTime }));

        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
