/*
 * Reports the text of the first element of one tag (H1, H2 or H3) on each page and warns when its
 * length is outside the given bounds. Each registration gives its own name, tag label and bounds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlFirstColumn : WarnIfLengthColumn
	{
		private readonly string _name;
		private readonly string _label;

		public override string Name => _name;

		public HtmlFirstColumn(string name, string label, int warnIfLengthMin, int warnIfLengthMax)
			: base(warnIfLengthMin, warnIfLengthMax)
		{
			_name = name;
			_label = label;
			// The base constructor read Name before _name was set.
			Header = name;
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();
			if (fetchException == null)
			{
				string value = SeoTools.HTML.HtmlScraping.GetHtmlFirst(fetchResult, _label.ToLower(), 1);

				cell.Value = value;
				WarnIfLength(cell, _label, value);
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
