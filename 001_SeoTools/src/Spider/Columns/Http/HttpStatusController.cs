/*
 * Keeps the status settings model and the column in step. The constructor copies the header, the
 * mode and the part choices into the model. Each mode or part change is pushed into the column so
 * its generated header can be shown at once. GetColumn writes the header, mode and part back
 * before returning the column.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SeoTools.Networking;
using SeoToolsUI.Spider.Columns.Http;

namespace SeoTools.Spider.Columns.Http
{
    public class HttpStatusController : ColumnControllerBase<HttpStatusColumn, UIHttpStatusColumn>
    {
        public HttpStatusController(HttpStatusColumn column) : base(column)
        {
            Model = new UIHttpStatusColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                StatusMode = (UIHttpStatusColumn.Mode)Column.StatusMode,
                Parts = new ObservableCollection<string>(Column.Parts),
                SelectedPart = Column.Part
            };
        }

        public override HttpStatusColumn GetColumn()
        {
            // Header is assigned first. The mode and part setters then regenerate it only when
            // their value changes and the header is still a default or generated name.
            Column.Header = Model.Header;
            Column.StatusMode = (HttpStatusColumn.Mode)Model.StatusMode;
            Column.Part = Model.SelectedPart;
            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName == "StatusMode" || e.PropertyName == "SelectedPart")
            {
                Column.StatusMode = (HttpStatusColumn.Mode)Model.StatusMode;
                Column.Part = Model.SelectedPart;
                // Shows the header the column produced for the new mode and part.
                Model.Header = Column.GetHeader(true);
            }
        }
    }
}
