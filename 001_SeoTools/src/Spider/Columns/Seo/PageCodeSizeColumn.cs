/*
 * Reports how many bytes of a page are markup rather than text. The body is encoded in the page's
 * own encoding, and the text size from HtmlTextAnalysis, measured in that same encoding, is
 * subtracted from it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools.Spider.Columns.Seo
{
	public class PageCodeSizeColumn : Column
	{
		public const string ColumnName = "PageCodeSize";

		public override string Name => ColumnName;

		public override int GetWidth()
		{
			return 25;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();

			if (fetchResult != null)
			{
				int bodySize = fetchResult.Encoding.GetBytes(fetchResult.Body).Length;
				int textSize = HtmlTextAnalysis.CalculateTextSize(fetchResult.HtmlDocument, fetchResult.Encoding);
				// Example: a 12,000-byte body with 3,000 bytes of text gives 9,000.
				cell.Value = (bodySize - textSize);
			}
			else
			{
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
