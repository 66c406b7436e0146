/*
 * Reports each page's meta keywords and passes the text to WarnIfLength under the label "Meta
 * keywords", with the same error handling as the description column.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlMetaKeywordsColumn : WarnIfLengthColumn
	{
		public const string ColumnName = "HtmlMetaKeywords";

		public override string Name
		{
			get
			{
				return ColumnName;
			}
		}

		/// <summary>
		/// 0 and 100 go to WarnIfLengthColumn, where the description column passes 10 and 155.
		/// </summary>
		public HtmlMetaKeywordsColumn()
			: base(0, 100)
		{ }

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();
			if (fetchException == null)
			{
				string value = SeoTools.HTML.HtmlScraping.GetHtmlMeta(fetchResult, "keywords");

				cell.Value = value;
				WarnIfLength(cell, "Meta keywords", value);
			}
			else
			{
				// A failed fetch gives an exception error and no length check.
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
