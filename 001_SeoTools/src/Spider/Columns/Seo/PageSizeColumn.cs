/*
 * Reports each page's body size in bytes when encoded with the page's own encoding.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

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

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			// This is a byte count, not a character count, so in UTF-8 "é" counts as 2. The
			// null-conditional lifts the result to int?, which is null when there is no fetch
			// result.
			int? pageSize = fetchResult?.Encoding.GetBytes(fetchResult.Body).Length;

			var cell = pageSize == null 
				? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } 
				: new CellResult { Value = pageSize };

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
