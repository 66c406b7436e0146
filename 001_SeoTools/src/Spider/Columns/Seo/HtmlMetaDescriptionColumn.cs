/*
 * Reports each page's meta description and passes the text to WarnIfLength under the label "Meta
 * description". The base constructor receives 10 and 155, and the editor exposes the column's
 * bounds for change.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlMetaDescriptionColumn : WarnIfLengthColumn
	{
		public const string ColumnName = "HtmlMetaDescription";

		public override string Name
		{
			get
			{
				return ColumnName;
			}
		}

		public HtmlMetaDescriptionColumn()
			: base(10, 155)
		{ }

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();
			if (fetchException == null)
			{
				string value = SeoTools.HTML.HtmlScraping.GetHtmlMeta(fetchResult, "description");

				cell.Value = value;
				WarnIfLength(cell, "Meta description", value);
			}
			else
			{
				// A failed fetch gives an exception error and skips the length check.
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
