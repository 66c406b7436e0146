using System.ComponentModel;
using SeoToolsUI.Spider.Columns.Misc;

namespace SeoTools.Spider.Columns.Seo
{
    public class LinkCountController : ColumnControllerBase<LinkCountColumn, UILinkCountColumn>
    {
        public LinkCountController(LinkCountColumn column) : base(column)
        {
            var model = new UILinkCountColumn();
            model.DisplayHeader = Column.GetHeader(true);
            model.Header = Column.Header;
            // This cast depends on both enums having the same numeric values.
            model.LinksType = (UILinkCountColumn.Type)Column.LinksType;
            model.Distinct = Column.Distinct;

            Model = model;
        }

        public override LinkCountColumn GetColumn()
        {
            // Header is copied before LinksType so the LinksType setter decides from the edited
            // header whether to rewrite it.
            Column.Header = Model.Header;
            Column.LinksType = (LinkCountColumn.Type)Model.LinksType;
            Column.Distinct = Model.Distinct;

            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            // Only a LinksType change refreshes the header. The header is recomputed from the
            // column so the model shows the new default form.
            if (e.PropertyName != "LinksType")
                return;

            Column.LinksType = (LinkCountColumn.Type)Model.LinksType;
            Model.Header = Column.GetHeader(true);
        }
    }
}
