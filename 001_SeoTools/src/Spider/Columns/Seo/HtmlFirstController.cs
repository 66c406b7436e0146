/*
 * Editor binding for HtmlFirstColumn: the same header, warning switch and bounds as
 * WarnIfLengthController, for a column built with its own name and tag.
 */
using SeoToolsUI.Spider.Columns.Html;

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlFirstController : ColumnControllerBase<HtmlFirstColumn, UIWarnIfLengthColumn>
	{
		public HtmlFirstController(HtmlFirstColumn column)
			: base(column)
		{
			Model = new UIWarnIfLengthColumn
			{
				DisplayHeader = Column.GetHeader(asLabel: true),
				Header = Column.Header,
				IsWarnEnabled = Column.WarnIfLengthEnabled,
				WarnIfLengthMin = Column.WarnIfLengthMin,
				WarnIfLengthMax = Column.WarnIfLengthMax,
			};
		}

		public override HtmlFirstColumn GetColumn()
		{
			Column.Header = Model.Header;
			Column.WarnIfLengthEnabled = Model.IsWarnEnabled;
			Column.WarnIfLengthMin = Model.WarnIfLengthMin;
			Column.WarnIfLengthMax = Model.WarnIfLengthMax;
			return Column;
		}
	}
}
