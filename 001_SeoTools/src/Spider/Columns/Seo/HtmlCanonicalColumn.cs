/*
 * Reports the href of each page's canonical link.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlCanonicalColumn : Column
	{
		public const string ColumnName = "HtmlCanonical";

		public override string Name => ColumnName;

		public override int GetWidth()
		{
			return 50;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = fetchException == null
				? new CellResult { Value = SeoTools.HTML.HtmlScraping.GetHtmlCanonical(fetchResult) }
				: new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION };

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
