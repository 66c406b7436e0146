using System;
using System.Threading.Tasks;
using SeoTools.Analysis;
using SeoTools.HTML;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;


namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// A column to show the HTML meta description
    /// </summary>
    public class HtmlMetaDescriptionColumn : WarnIfLengthColumn
    {
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public const string ColumnName = "HtmlMetaDescription";

        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public override string Name
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// Hands 10 and 155 to WarnIfLengthColumn as its length warning bounds for the description.
        /// </summary>
        public HtmlMetaDescriptionColumn()
            : base(10,155)
        {
        }

        /// <summary>
        /// Calculate the value for a certain url.
        /// </summary>
        /// <param name="food">The food containing the Url to calculate the column's value for.</param>
        /// <param name="fetchResult">The result of the fetch, as retrieved using Fetcher.</param>
        /// <param name="fetchException">The exception thrown while fetching, as retrieved using Fetcher.</param>
        /// <param name="cancelToken">The token that can be used to cancel this calculation.</param>
        public override Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, System.Threading.CancellationToken cancelToken)
        {
            string value;
            CellResult result = new CellResult();

            // When the fetch failed, only the error is set and no length warning is produced.
            if (fetchException != null)
            { 
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
                return Task.FromResult(new ColumnResult(result));
            }

            value = HtmlScraping.GetHtmlMeta(fetchResult, "description");

            result.Value = value;

            // The value is stored first, and the length check then adds its warning to the same
            // result. A value outside the bounds gets a "Meta description" length warning.
            WarnIfLength(result, "Meta description", value);

            return Task.FromResult(new ColumnResult(result));
        }

        
        /// <summary>
        /// Some columns need fetching the actual Url, while others can calculate stuff offline.
        /// Each column should correctly indicate if it needs a fetch to be calculated to optimize performance.
        /// </summary>
        public override bool NeedsFetchToCalculate()
        {
            return true;
        }

    }
}
