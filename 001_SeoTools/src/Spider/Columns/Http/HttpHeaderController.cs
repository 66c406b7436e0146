/*
 * Fills the header settings model from the column. A new header choice is written straight into
 * the column as soon as the model reports it, and the resulting header is copied back for display,
 * which is why GetColumn just returns the column.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SeoToolsUI.Spider.Columns.Http;

namespace SeoTools.Spider.Columns.Http
{
    public class HttpHeaderController : ColumnControllerBase<HttpHeaderColumn, UIHttpHeaderColumn>
    {
        public HttpHeaderController(HttpHeaderColumn column) : base(column)
        {
            Model = new UIHttpHeaderColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                HttpHeader = Column.HttpHeader,
                HttpHeaders = new ObservableCollection<string>(Column.HttpHeaders)
            };
        }

        public override HttpHeaderColumn GetColumn()
        {
            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "HttpHeader")
            {
                Column.HttpHeader = Model.HttpHeader;

                // Reads back through GetHeader, so a header the user renamed is shown as the base
                // label rather than replaced.
                Model.Header = Column.GetHeader(true);
            }

        }
    }
}
