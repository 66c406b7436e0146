/*
 * Reports the content of one chosen HTML meta tag for each crawled page. Setting Meta also renames
 * a default or generated header. GetHeader, SaveConfiguration and LoadConfiguration keep that
 * naming rule, so a saved column reloads under the same header.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using SeoTools.Utils;


namespace SeoTools.Spider.Columns.Seo
{
	public class HtmlMetaColumn : Column
	{
		public const string ColumnName = "HtmlMeta";
		private string _meta;

		public override string Name
		{
			get
			{
				return ColumnName;
			}
		}

		public string Meta
		{
			get
			{
				return _meta;
			}
			set
			{
				if (_meta == value)
					return;

				_meta = value;
				// Only the default header or one generated earlier (prefix "HtmlMeta.") is
				// replaced, and a header the user typed is kept. For example, Meta "robots" on
				// header "HtmlMeta" gives "HtmlMeta." followed by Capitalize of "robots".
				if (Header == ColumnName || Header.StartsWith("HtmlMeta."))
					Header = "HtmlMeta." + _meta.Capitalize();
			}
		}

		/// <summary>
		/// Fixed choice list, which the controller copies into the editor's collection.
		/// </summary>
		public IEnumerable<string> Metas
		{
			get
			{
				return new[] {
					"abstract"
	                , "application-name"
	                , "author"
	                , "cache-control"
	                , "classification"
	                , "contact"
	                , "content-disposition"
	                , "content-language"
	                , "content-type"
	                , "copyright"
	                , "description"
	                , "distribution"
	                , "expires"
	                , "formatter"
	                , "generator"
	                , "google"
	                , "googlebot"
	                , "keywords"
	                , "language"
	                , "last-modified"
	                , "pragma"
	                , "rating"
	                , "refresh"
	                , "reply-to"
	                , "revisit-after"
	                , "robots"
	                , "verify"
	                , "x-ua-compatible"
				};
			}
		}

		public override int GetWidth()
		{
			return 50;
		}

		public override string GetHeader(bool asLabel)
		{
			// A generated "HtmlMeta.…" header is returned unchanged, and any other header goes
			// through the base formatting.
			if (!Header.StartsWith(Name + "."))
				return base.GetHeader(asLabel);

			return Header;
		}

		public override System.Xml.Linq.XElement SaveConfiguration()
		{
			return new System.Xml.Linq.XElement("Column",
				new System.Xml.Linq.XAttribute("Name", ColumnName),
				new System.Xml.Linq.XElement("Header", GetHeader(asLabel: false)),
				new System.Xml.Linq.XElement("Meta", Meta)
			);
		}

		public override void LoadConfiguration(System.Xml.Linq.XElement config)
		{
			// Resetting first means a configuration without a Header element ends at the default
			// rather than the previous header.
			Header = ColumnName;
			var headerValue = config.Element("Header");
			if (headerValue != null)
			{
				Header = headerValue.Value;
			}

			// Meta is loaded after Header, so its setter sees the loaded header and rebuilds it
			// only if it is a generated one.
			var meta = config.Element("Meta");
			if (meta != null)
			{
				Meta = meta.Value;
			}
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();

			// The tag name is checked before the fetch outcome, so an unconfigured column reports
			// an argument error on every page.
			if (string.IsNullOrEmpty(Meta))
			{
				cell.Error = SeoToolsConfig.ERROR_ARGUMENT;
			}
			else if (fetchException == null)
			{
				string value = SeoTools.HTML.HtmlScraping.GetHtmlMeta(fetchResult, Meta);

				cell.Value = value;
			}
			else
			{
				cell.Error = SeoToolsConfig.ERROR_EXCEPTION;
			}

			return Task.FromResult(new ColumnResult(cell));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
