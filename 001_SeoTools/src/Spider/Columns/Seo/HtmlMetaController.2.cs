using System.Collections.ObjectModel;
using System.ComponentModel;
using SeoTools.Spider.Columns.Seo;
using SeoToolsUI.Spider.Columns.Html;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// Copies the column into a UI model for editing, and copies the model back into the column in
    /// GetColumn.
    /// </summary>
    public class HtmlMetaController : ColumnControllerBase<HtmlMetaColumn, UIHtmlMetaColumn>
    {
        public HtmlMetaController(HtmlMetaColumn column) : base(column)
        {
            var model = new UIHtmlMetaColumn();
            model.DisplayHeader = Column.GetHeader(true);
            model.Header = Column.Header;
            model.Meta = Column.Meta;
            model.Metas = new ObservableCollection<string>(Column.Metas);

            Model = model;
        }

        public override HtmlMetaColumn GetColumn()
        {
            // Header is copied before Meta so the Meta setter sees the edited header. It only
            // rewrites the header if that header is still in the default form.
            Column.Header = Model.Header;
            Column.Meta = Model.Meta;

            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            // The comparison is exact and case-sensitive. Only a change to the Meta property makes the
            // header follow the meta.
            if (e.PropertyName != nameof(UIHtmlMetaColumn.Meta))
                return;

            Column.Meta = Model.Meta;
            Model.Header = Column.GetHeader(true);
        }
    }
}
