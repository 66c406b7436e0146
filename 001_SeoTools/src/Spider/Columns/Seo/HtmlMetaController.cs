/*
 * Binds an HtmlMetaColumn to its editor model. The constructor copies the column settings into the
 * model, and GetColumn writes edits back. Picking a new Meta in the editor refreshes the header
 * shown right away.
 */

namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlMetaController : ColumnControllerBase<HtmlMetaColumn, SeoToolsUI.Spider.Columns.Html.UIHtmlMetaColumn>
	{
		public HtmlMetaController(HtmlMetaColumn column)
			: base(column)
		{
			Model = new SeoToolsUI.Spider.Columns.Html.UIHtmlMetaColumn
			{
				DisplayHeader = Column.GetHeader(asLabel: true),
				Header = Column.Header,
				Meta = Column.Meta,
				Metas = new System.Collections.ObjectModel.ObservableCollection<string>(Column.Metas)
			};
		}

		public override HtmlMetaColumn GetColumn()
		{
			Column.Header = Model.Header;
			Column.Meta = Model.Meta;
			return Column;
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnModelPropertyChanged(sender, e);

			// Column.Meta is set first so its setter can rename a generated header, which is then
			// copied back to the model.
			if (e.PropertyName == "Meta")
			{
				Column.Meta = Model.Meta;
				Model.Header = Column.GetHeader(asLabel: true);
			}
		}
	}
}
