/*
 * Reports the content of each page's meta refresh tag (http-equiv="refresh"). The bounds 0 and
 * 100 are the column's defaults; the warning is off until the editor turns it on.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlMetaRefreshColumn : WarnIfLengthColumn
	{
		public const string ColumnName = "HtmlMetaRefresh";

		public override string Name => ColumnName;

		public HtmlMetaRefreshColumn()
			: base(0, 100)
		{
			WarnIfLengthEnabled = false;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();
			if (fetchException == null)
			{
				string value = HtmlDocumentUtils.GetInnerText(fetchResult.HtmlDocument,
					"//meta[" + XPathUtils.CaseInsensitiveEqual("http-equiv", "refresh") + "]", "content");

				cell.Value = value;
				WarnIfLength(cell, "Meta refresh", value);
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
