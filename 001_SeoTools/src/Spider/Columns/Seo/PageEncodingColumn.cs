/*
 * Reports the web name of the encoding used for each fetched page, such as "utf-8".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;

namespace SeoTools.Spider.Columns.Seo
{
	public class PageEncodingColumn : Column
	{
		public const string ColumnName = "PageEncoding";

		public override string Name => ColumnName;

		public override int GetWidth()
		{
			return 25;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			// The null-conditional yields null when there is no fetch result, which the next step
			// turns into the exception error. The fetch exception itself is not checked.
			var encoding = fetchResult?.Encoding.WebName;

			var cell = encoding == null 
				? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } 
				: new CellResult { Value = encoding };

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
