/*
 * Generic editor binding for any WarnIfLengthColumn. The constructor copies the header, warning
 * switch, minimum and maximum into the model, and GetColumn writes all four back onto the same
 * column instance. Nothing here handles property changes, so the header is never regenerated while
 * editing.
 */

namespace SeoTools.Spider.Columns.Seo
{
	public class WarnIfLengthController<TColumn> : ColumnControllerBase<TColumn, SeoToolsUI.Spider.Columns.Html.UIWarnIfLengthColumn> where TColumn : WarnIfLengthColumn, new()
	{
		public WarnIfLengthController(TColumn column)
			: base(column)
		{
			Model = new SeoToolsUI.Spider.Columns.Html.UIWarnIfLengthColumn
			{
				DisplayHeader = Column.GetHeader(asLabel: true),
				Header = Column.Header,
				IsWarnEnabled = Column.WarnIfLengthEnabled,
				WarnIfLengthMin = Column.WarnIfLengthMin,
				WarnIfLengthMax = Column.WarnIfLengthMax,
			};
		}

		public override TColumn GetColumn()
		{
			Column.Header = Model.Header;
			Column.WarnIfLengthEnabled = Model.IsWarnEnabled;
			Column.WarnIfLengthMin = Model.WarnIfLengthMin;
			Column.WarnIfLengthMax = Model.WarnIfLengthMax;
			return Column;
		}
	}
}
