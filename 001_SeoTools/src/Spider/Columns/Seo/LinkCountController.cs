/*
 * Binds a LinkCountColumn to its editor model, copying the header, link type and distinct flag in
 * both directions. A link type changed in the editor goes to the column first, so the column's
 * setter can rename a generated header. That header is then shown in the model.
 */

namespace SeoTools.Spider.Columns.Seo
{
	public class LinkCountController : ColumnControllerBase<LinkCountColumn, SeoToolsUI.Spider.Columns.Misc.UILinkCountColumn>
	{
		public LinkCountController(LinkCountColumn column)
			: base(column)
		{
			Model = new SeoToolsUI.Spider.Columns.Misc.UILinkCountColumn
			{
				DisplayHeader = Column.GetHeader(asLabel: true),
				Header = Column.Header,
				LinksType = (SeoToolsUI.Spider.Columns.Misc.UILinkCountColumn.Type)Column.LinksType,
				Distinct = Column.Distinct
			};
		}

		public override LinkCountColumn GetColumn()
		{
			Column.Header = Model.Header;
			Column.LinksType = (LinkCountColumn.Type)Model.LinksType;
			Column.Distinct = Model.Distinct;
			return Column;
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnModelPropertyChanged(sender, e);

			if (e.PropertyName == "LinksType")
			{
				Column.LinksType = (LinkCountColumn.Type)Model.LinksType;
				Model.Header = Column.GetHeader(asLabel: true);
			}
		}
	}
}
