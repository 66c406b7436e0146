/*
 * Connects a UrlPropertyColumn to its settings model. A new part choice is written into the column
 * at once, so the renamed default header can be shown. GetColumn copies the rest back.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SeoToolsUI.Spider.Columns.Url;

namespace SeoTools.Spider.Columns.Url
{
    public class UrlPropertyController : ColumnControllerBase<UrlPropertyColumn, UIUrlPropertyColumn>
    {
        public UrlPropertyController(UrlPropertyColumn column) : base(column)
        {
            Model = new UIUrlPropertyColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Properties = new ObservableCollection<string>(Column.Properties),
                Property = Column.Property,
                QueryParam = Column.QueryParam
            };
        }

        public override UrlPropertyColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.Property = Model.Property;
            Column.QueryParam = Model.QueryParam;
            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "Property")
            {
                Column.Property = Model.Property;
                Model.Header = Column.GetHeader(true);
            }
        }
    }
}
