using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Http {
	/// <summary>
	/// Keeps the UI model in step with an HttpHeaderColumn; only a change of HttpHeader is written
	/// back to the column.
	/// </summary>
	public class HttpHeaderController : ColumnControllerBase<HttpHeaderColumn, SeoToolsUI.Spider.Columns.Http.UIHttpHeaderColumn> {
		public HttpHeaderController(HttpHeaderColumn column) : base(column) {
			Model = new SeoToolsUI.Spider.Columns.Http.UIHttpHeaderColumn() {
				DisplayHeader = Column.GetHeader(true),
				Header = Column.Header,
				HttpHeader = Column.HttpHeader,
				HttpHeaders = new System.Collections.ObjectModel.ObservableCollection<string>(Column.HttpHeaders)
			};
		}

		public override HttpHeaderColumn GetColumn() => Column;

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);
			if(e.PropertyName == "HttpHeader") {
				// The column is updated before its header is read, so the model's Header reflects
				// the newly chosen HTTP header.
				Column.HttpHeader = Model.HttpHeader;
				Model.Header = Column.GetHeader(true);
			}
		}

	}
}
