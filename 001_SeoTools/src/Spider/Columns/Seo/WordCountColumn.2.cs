using System;
using System.Threading.Tasks;
using SeoTools.Analysis;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// A column to show the word count of a webpage
    /// </summary>
    public class WordCountColumn : Column
    {
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public const string ColumnName = "WordCount";
        /// <summary>
        /// The displayed name of this column.
        /// </summary>
        public override string Name
        {
            get { return ColumnName; }
        }

        /// <summary>
        /// The preferred width for the GUI, in chars.
        /// </summary>
        public override int GetWidth()
        {
            // The column is narrower than the text columns because it holds only a number.
            return 15;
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
            CellResult result;

            // Only a missing fetch result counts as an error here. fetchException is not
            // consulted, so any non-null result is counted.
            if (fetchResult == null)
            {
                result = new CellResult();
                result.Error = SeoToolsConfig.ERROR_EXCEPTION;
            }
            else
            {
                result = new CellResult();
                // The words are counted in the fetched HTML document. Each call builds a new
                // CellResult, as in the error branch.
                result.Value = HtmlTextAnalysis.WordCount(fetchResult.HtmlDocument);
            }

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
