/*
 * Reports the word count of each crawled page's parsed HTML document.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools.Spider.Columns.Seo
{
	public class WordCountColumn : Column
	{
		public const string ColumnName = "WordCount";

		public override string Name => ColumnName;

		public override int GetWidth()
		{
			return 15;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			// The branch tests fetchResult rather than fetchException. Any page with a fetch
			// result is counted, and only a missing result yields the exception error.
			var cell = fetchResult == null 
				? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } 
				: new CellResult { Value = HtmlTextAnalysis.WordCount(fetchResult.HtmlDocument) };

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
