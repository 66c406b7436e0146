/*
 * Tests each crawled page against a user-supplied regular expression and reports true or false.
 * The pattern runs against the fetched response body, not the URL. The pattern, case flag and
 * header round-trip through the XML configuration, and the header is never regenerated.
 */
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using SeoTools.HTML;


namespace SeoTools.Spider.Columns.Http
{
	public class RegexpIsMatchOnUrlColumn : Column
	{
		public const string ColumnName = "RegexpIsMatchOnUrl";

		public override string Name
		{
			get
			{
				return ColumnName;
			}
		}

		public string Regexp { get; set; }

		/// <summary>
		/// False by default, so matching ignores case unless this is set.
		/// </summary>
		public bool RegexpCaseSensitive { get; set; }

		public override int GetWidth()
		{
			return 50;
		}

		public override XElement SaveConfiguration()
		{
			return new XElement("Column",
				new XAttribute("Name", ColumnName),
				new XElement("Header", GetHeader(asLabel: false)),
				new XElement("Regexp", Regexp),
				new XElement("RegexpCaseSensitive", RegexpCaseSensitive.ToString())
			);
		}

		public override void LoadConfiguration(XElement config)
		{
			Header = ColumnName;
			var headerValue = config.Element("Header");
			if (headerValue != null)
			{
				Header = headerValue.Value;
			}

			var regexp = config.Element("Regexp");
			if (regexp != null)
			{
				Regexp = regexp.Value;
			}

			var regexpCaseSensitive = config.Element("RegexpCaseSensitive");
			if (regexpCaseSensitive != null)
			{
				// bool.Parse accepts "True" or "False" in any case, matching what
				// SaveConfiguration writes, and throws FormatException on any other text.
				RegexpCaseSensitive = bool.Parse(regexpCaseSensitive.Value);
			}
		}

		public override Task<ColumnResult> Calculate(SpiderFood food, SeoToolsFetcher.FetchResult fetchResult, System.Exception fetchException, CancellationToken cancelToken)
		{
			// An empty pattern is reported as an argument error before the fetch outcome is looked
			// at.
			if (string.IsNullOrEmpty(Regexp))
			{
				return Task.FromResult(new ColumnResult(new CellResult() { Error = SeoToolsConfig.ERROR_ARGUMENT }));
			}

			if (fetchException == null)
			{
				var regexpOptions = RegexOptions.None;
				if (!RegexpCaseSensitive)
				{
					regexpOptions = RegexOptions.IgnoreCase;
				}

				// A null body is matched as an empty string, so a pattern such as "^" still
				// matches. A pattern that does not parse makes Regex.IsMatch throw rather than
				// fill an error cell.
				var cell = fetchResult == null 
					? new CellResult { Error = SeoToolsConfig.ERROR_EXCEPTION } 
					: new CellResult { Value = Regex.IsMatch((fetchResult.Body ?? ""), Regexp, regexpOptions) };

				return Task.FromResult(new ColumnResult(cell));
			}

			return Task.FromResult(new ColumnResult(new CellResult() { Error = SeoToolsConfig.ERROR_EXCEPTION }));
		}

		public override bool NeedsFetchToCalculate()
		{
			return true;
		}
	}
}
