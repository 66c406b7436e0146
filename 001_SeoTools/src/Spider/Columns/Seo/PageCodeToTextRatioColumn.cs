/*
 * Reports text size divided by code size for each page, both measured in bytes of the page's
 * encoding, as the code-size and text-size columns measure them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools.Spider.Columns.Seo
{
	public class PageCodeToTextRatioColumn : Column
	{
		public const string ColumnName = "PageCodeToTextRatio";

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
				// The cast makes this a floating-point division. For example, 3,000 text bytes in
				// a 12,000-byte body give 3,000 / 9,000 ≈ 0.333, and a body that is all text
				// divides by zero to Infinity instead of throwing.
				cell.Value = (((double)textSize) / (bodySize - textSize));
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
