/*
 * Reports the size of each page's text in bytes, measured from the parsed document in the page's
 * encoding. This is the same figure PageCodeSizeColumn subtracts from the body size.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools.Spider.Columns.Seo
{
	public class PageTextSizeColumn : Column
	{
		public const string ColumnName = "PageTextSize";

		public override string Name => ColumnName;

		public override int GetWidth()
		{
			return 25;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			// Only a missing fetch result gives the exception error.
			var cell = fetchResult == null 
				? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } 
				: new CellResult { Value = HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding) };

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
