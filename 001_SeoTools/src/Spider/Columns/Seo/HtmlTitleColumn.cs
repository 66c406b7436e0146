/*
 * Reports each page's title and warns under the label "Title" when its length is outside 10 to 70.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlTitleColumn : WarnIfLengthColumn
	{
		public const string ColumnName = "HtmlTitle";

		public override string Name => ColumnName;

		public HtmlTitleColumn()
			: base(10, 70)
		{ }

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();
			if (fetchException == null)
			{
				string value = SeoTools.HTML.HtmlScraping.GetHtmlTitle(fetchResult);

				cell.Value = value;
				WarnIfLength(cell, "Title", value);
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
