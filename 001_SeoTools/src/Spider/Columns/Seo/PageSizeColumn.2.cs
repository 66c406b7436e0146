using System;
using System.Threading;
using System.Threading.Tasks;
using static SeoTools.Spider.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    public class PageSizeColumn : Column
    {
        public const string ColumnName = "PageSize";

        public override string Name => ColumnName;

        public override int GetWidth()
        {
            return 15;
        }

        /// <summary>
        /// Size is counted in bytes of the body re-encoded with the page's encoding, not in
        /// characters.
        /// </summary>
        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
        {
            int? bodyLength = null;

            if (fetchResult != null)
            {
                // In UTF-8 each "é" takes two bytes, so a 1,000-character body can report more
                // than 1,000.
                bodyLength = fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
            }

            CellResult cell;

            if (bodyLength != null)
            {
                cell = new CellResult()
                {
                    Value = bodyLength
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
