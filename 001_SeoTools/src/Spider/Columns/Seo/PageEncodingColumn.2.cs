using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// Reports the encoding the fetch decoded the page with, by its web name.
    /// </summary>
    public class PageEncodingColumn : Column
    {
        public const string ColumnName = "PageEncoding";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 25;
        }

        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            string pageEncodingName = null;

            if (fetchResult != null)
            {
                // WebName is the registered charset name, such as "utf-8", rather than the .NET
                // display name.
                pageEncodingName = fetchResult.Encoding.WebName;
            }

            CellResult cell;

            // The name is null only when there was no fetch result, so that case becomes the error
            // cell.
            if (pageEncodingName != null)
            {
                cell = new CellResult()
                {
                    Value = pageEncodingName
                };
            }
            else
            {
                cell = new CellResult();
                cell.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }

            return Task.FromResult(new ColumnResult(cell));
        }

        public override bool NeedsFetchToCalculate()
        {
            return true;
        }
    }
}
