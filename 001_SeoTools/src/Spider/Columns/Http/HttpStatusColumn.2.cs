using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools;
using SeoTools.Networking;
using SeoTools.Spider;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Spider.Columns.Http {
	public class HttpStatusColumn : Column {
		public const string ColumnName = "HttpStatus";

		public override string Name => "HttpStatus";

		public enum Mode { First, Final }
		private Mode _statusMode;
		public Mode StatusMode {
			get { return _statusMode; }
			set {
				if(_statusMode != value) {
					_statusMode = value;
					OnHeaderChanged();
				}
			}
		}
		private HttpSettings _httpSettings;

		/// <summary>
		/// Only a header still at the default "HttpStatus", or one starting with "Final Http", is
		/// regenerated; any other header text is kept as is.
		/// </summary>
		private void OnHeaderChanged() {
			if(Header == "HttpStatus" || Header.StartsWith("Final Http")) {
				Header = StatusMode == Mode.First ? "First Http Status" : "Final Http " + StringUtils.Capitalize(StatusMode.ToString());
				// For "whole" the title is unchanged; any other part appends " (" and the
				// capitalized part name.
				Header = Part == "whole" ? Header : Header + " (" + StringUtils.Capitalize(Part);
			}
		}
		public string Part {
			get {
				return _part;
			}

			set {
				if(_part == value) return;
				_part = value;
				OnHeaderChanged();
			}
		}
		/// <summary>
		/// Part defaults to "whole"; the accepted values are listed in Parts.
		/// </summary>
		public string _part = "whole";

		public IEnumerable<string> Parts => new string[] { "whole", "status", "class", "description" };

		public HttpSettings HttpSettings {
			get {
				return _httpSettings;
			}

			set {
				_httpSettings = value;
			}
		}

		public override int GetWidth() => 50;

		public override string GetHeader(bool asLabel) {
			// Only a header starting with lowercase "http" is returned unchanged; anything else
			// goes through the base class.
			if(!Header.StartsWith("http"))
				return base.GetHeader(true);

			return Header;
		}

		public override XElement SaveConfiguration() {
			return new XElement("column", new object[] {
				new XAttribute("type", "HttpStatus"),
				new XElement("header", GetHeader(false)),
				new XElement("status", StatusMode.ToString()),
				new XElement("part", Part)
			});
		}

		public override void LoadConfiguration(XElement config) {
			// The header is reset to the default first, so a config without a header element still
			// gets one. Reading the header before status and part lets those setters regenerate a
			// default title.
			Header = "HttpStatus";

			var headerElem = config.Element("header");
			if(headerElem != null) Header = headerElem.Value;

			var statusElem = config.Element("status");
			// Matching ignores case; a value that names no Mode throws.
			if(statusElem != null) StatusMode = (Mode)Enum.Parse(typeof(Mode), statusElem.Value, true);
			
			var partElem = config.Element("part");
			if(partElem != null) Part = partElem.Value;
		}

		public override async Task<ColumnResult> Calculate(SpiderFood food, FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken) {
			CellResult cr = new CellResult();

			if(StatusMode == Mode.First) {
				// First mode makes its own request, using the column's settings or else the global
				// ones. Final mode reads the status string from the crawler's fetch.
				cr.Value = await HttpStatusLoader.GetHttpStatus(food.Url.AbsoluteUri, HttpSettings ?? SeoToolsSettings.Instance.GlobalHttpSettings, null, cancelToken, Part);
			} else {
				if(fetchException != null) {
					cr.Error = SeoToolsConfig.ERROR_EXCEPTION;
					return new ColumnResult(cr);
				}
				// An unlisted part leaves the cell value unset.
				switch(Part.ToLower()) {
					case "status": {
						// Expects "~~code::description::<class~~". Each part reads its named group,
						// which is empty when nothing matches.
						var pattern = new System.Text.RegularExpressions.Regex("~~(?<StatusNo>\\d+)::(?<StatusDescription>.*?)::(?<StatusClass><.*?)~~");
						var m = pattern.Match(fetchResult.ResponseStatus);
						cr.Value = m.Groups["StatusNo"].Value ?? string.Empty;
						break;
					}
					case "class": {
						var pattern = new System.Text.RegularExpressions.Regex("~~(?<StatusNo>\\d+)::(?<StatusDescription>.*?)::(?<StatusClass><.*?)~~");
						var m = pattern.Match(fetchResult.ResponseStatus);
						cr.Value = m.Groups["StatusClass"].Value ?? string.Empty;
						break;
					}
					case "description":
						cr.Value = string.Empty;
						break;
					case "whole":
						cr.Value = fetchResult.ResponseStatus;
						break;
				}
			}

			return new ColumnResult(cr);
		}

		/// <summary>
		/// Only Final mode needs the crawler's fetch; First mode fetches the status itself.
		/// </summary>
		public override bool NeedsFetchToCalculate() => StatusMode == Mode.Final;
	}

	public class HttpStatusController : ColumnControllerBase<HttpStatusColumn, SeoToolsUI.Spider.Columns.Http.UIHttpStatusColumn> {
		public HttpStatusController(HttpStatusColumn column) : base(column) {
			Model = new SeoToolsUI.Spider.Columns.Http.UIHttpStatusColumn() {
				DisplayHeader = Column.GetHeader(true),
				Header = Column.Header,
				StatusMode = (SeoToolsUI.Spider.Columns.Http.UIHttpStatusColumn.Mode)Column.StatusMode,
				Parts = new System.Collections.ObjectModel.ObservableCollection<string>(Column.Parts),
				SelectedPart = Column.Part
			};
		}

		public override HttpStatusColumn GetColumn() {
			// Header is assigned first; the StatusMode and Part setters below may then replace it
			// if it is still a default title.
			Column.Header = Model.Header;
			Column.StatusMode = (HttpStatusColumn.Mode)Model.StatusMode;
			Column.Part = Model.SelectedPart;
			return Column;
		}

		protected override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnModelPropertyChanged(sender, e);
			if(e.PropertyName == "StatusMode") {
				Column.StatusMode = (HttpStatusColumn.Mode)Model.StatusMode;
			} else if(e.PropertyName == "SelectedPart") {
				Column.Part = Model.SelectedPart;
				// Changing the part can regenerate the header, so the display header is read again
				// afterwards.
				Model.DisplayHeader = Column.GetHeader(true);
			}
		}
	}
}
