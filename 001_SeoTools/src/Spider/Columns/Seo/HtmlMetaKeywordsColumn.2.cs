using System;
using System.Threading.Tasks;
using SeoTools.Analysis;
using SeoTools.HTML;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;


namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// A column to show the HTML meta keywords
    /// </summary>
    public class HtmlMetaKeywordsColumn : WarnIfLengthColumn
    {
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public const string ColumnName = "HtmlMetaKeywords";

        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public override string Name
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// Hands 0 and 100 to WarnIfLengthColumn as its length warning bounds for the keywords.
        /// </summary>
        public HtmlMetaKeywordsColumn()
            : base(0,100)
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

            value = HtmlScraping.GetHtmlMeta(fetchResult, "keywords");

            result.Value = value;

            // The value is stored first, and the length check then adds any "Keywords" length warning to
            // the same result.
            WarnIfLength(result, "Keywords", value);
            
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
