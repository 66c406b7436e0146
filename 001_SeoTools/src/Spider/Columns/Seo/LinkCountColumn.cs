/*
 * Counts the links on each crawled page: all of them, or only the internal or external ones,
 * optionally counting each distinct link once. Setting LinksType renames a default or generated
 * header. The header, type and distinct flag round-trip through the XML configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Analysis;
using SeoTools.Utils;

namespace SeoTools.Spider.Columns.Seo
{
	public class LinkCountColumn : Column
	{
		public const string ColumnName = "LinkCount";
		
		/// <summary>
		/// Type here is the nested enum below, not System.Type, and its default is All.
		/// </summary>
		private Type _linksType;

		public override string Name => ColumnName;

		public Type LinksType
		{
			get
			{
				return _linksType;
			}
			set
			{
				_linksType = value;
				// Unlike HtmlMetaColumn.Meta there is no equality check, so every assignment
				// reapplies the rule. All maps back to the bare "LinkCount", while Internal gives
				// "LinkCount." followed by Capitalize of "Internal".
				if (Header == ColumnName || Header.StartsWith(ColumnName + "."))
					Header = _linksType == SeoTools.Spider.Columns.Seo.LinkCountColumn.Type.All
					    ? ColumnName : "LinkCount." + _linksType.ToString().Capitalize();
			}
		}

		public bool Distinct { get; set; }

		public enum Type
		{
			All
			, Internal
			, External
		}

		public override int GetWidth()
		{
			return 50;
		}

		public override string GetHeader(bool asLabel)
		{
			if (!Header.StartsWith(ColumnName + "."))
				return base.GetHeader(asLabel);

			return Header;
		}

		public override System.Xml.Linq.XElement SaveConfiguration()
		{
			return new System.Xml.Linq.XElement("Column",
				new System.Xml.Linq.XAttribute("Name", ColumnName),
				new System.Xml.Linq.XElement("Header", GetHeader(asLabel: false)),
				new System.Xml.Linq.XElement("Type", LinksType.ToString()),
				new System.Xml.Linq.XElement("Distinct", Distinct.ToString())
			);
		}

		public override void LoadConfiguration(System.Xml.Linq.XElement config)
		{
			Header = ColumnName;
			var headerValue = config.Element("Header");
			if (headerValue != null)
			{
				Header = headerValue.Value;
			}
			var type = config.Element("Type");
			if (type != null)
			{
				// Parsing ignores case, and a name that is not All, Internal or External makes
				// Enum.Parse throw ArgumentException.
				LinksType = (Type)Enum.Parse(typeof(Type), type.Value, true);
			}
			var distinct = config.Element("Distinct");
			if (distinct != null)
			{
				// Matches the "True" written by SaveConfiguration, and any other text loads as
				// false.
				Distinct = distinct.Value.Equals("true", StringComparison.CurrentCultureIgnoreCase);
			}
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, Exception fetchException, CancellationToken cancelToken)
		{
			var cell = new CellResult();

			if (fetchException == null)
			{
				// Internal and external counts receive the page's absolute URI to classify each
				// link, while All counts without it.
				if (LinksType == Type.External)
					cell.Value = HtmlAnalysis.LinkCountExternal(fetchResult.HtmlDocument, food.Url.AbsoluteUri, Distinct);
				else if (LinksType == Type.Internal)
					cell.Value = HtmlAnalysis.LinkCountInternal(fetchResult.HtmlDocument, food.Url.AbsoluteUri, Distinct);
				else
					cell.Value = HtmlAnalysis.LinkCount(fetchResult.HtmlDocument, Distinct);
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
