using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CsQuery;
using SeoTools.Spider;
using SeoTools;
using SeoTools.Utils;
using System.Linq;

namespace SeoTools.Spider.Columns.Http {
	public class CsQueryOnUrlColumn : Column {
		public const string ColumnName = "CsQueryOnUrl";

		public override string Name => "CsQueryOnUrl";

		private string _query;
		public string Query {
			get {
				return _query;
			}
			set {
				_query = value;
			}
		}
		private string _attr;
		public string Attribute {
			get {
				return _attr;
			}
			set {
				_attr = value;
			}
		}
		public override int GetWidth() => 50;
		
		public override XElement SaveConfiguration() {
			return new XElement("column", new object[] {
				new XAttribute("type", "CsQueryOnUrlColumn"),
				new XElement("header", GetHeader(false)),
				new XElement("query", Query),
				new XElement("attribute", Attribute)
			});
		}
		public override void LoadConfiguration(XElement config) {
			// Default header, used when the config has no header element.
			Header = "QUERY ON URL";
			var headerElem = config.Element("header");
			if(headerElem != null) Header = headerElem.Value;

			var queryElem = config.Element("query");
			if(queryElem != null) Query = queryElem.Value;

			var attrElem = config.Element("attribute");
			if(attrElem != null) Attribute = attrElem.Value;
		}
		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken) {
			// An empty query is reported before any fetch failure, and each case has its own error
			// value.
			if(string.IsNullOrEmpty(Query)) {
				return Task.FromResult(new ColumnResult(new CellResult() {
					Error = SeoToolsConfig.ERROR_ARGUMENT
				}));
			}
			if(fetchException != null) {
				return Task.FromResult(new ColumnResult(new CellResult() {
					Error = SeoToolsConfig.ERROR_EXCEPTION
				}));
			}
			// Gives one cell for each text GetInnerTexts returns from the fetched page, passing
			// Attribute through.
			var r = from innerText in CsQueryUtils.GetInnerTexts(fetchResult.CsQuery, Query, Attribute, "") select new CellResult() { Value = innerText };
			return Task.FromResult(new ColumnResult(r.ToArray()));
		}
		/// <summary>
		/// Always needs a fetch, since the query runs over the fetched page.
		/// </summary>
		public override bool NeedsFetchToCalculate() => true;
	}
}
