/*
 * Pulls values out of a response body's text with a regular expression and keeps one chosen
 * capture group. With child parsers, each match of this parser's expression becomes a row, and the
 * text of the chosen group is the fragment each child reads. Hidden children cache their value and
 * visible children fill a column. Without children, the expression runs once over the whole body.
 * The expression and group number are compiled against the model on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;
using HtmlAgilityPack;

namespace SeoTools.Connectors.Parsers
{
	public class RegexParser : AbstractParser
	{
		public string Expr { get; set; }
		public bool IgnoreCase { get; set; }
		/// <summary>
		/// Only the row-splitting pass in Parse HTML-encodes the expression; GetValue uses the
		/// compiled expression as it is.
		/// </summary>
		public bool KeepEncoding { get; set; }
		public string Group { get; set; }

		public RegexParser(XElement xElement, AbstractConnector connector) : base(connector)
		{
			LoadConfig(xElement);
		}

		public sealed override void LoadConfig(XElement x, bool hasChildren = true)
		{
			Expr = x.AttributeValueOrThrow<string>("Expr").Trim();
			IgnoreCase = x.AttributeValueOrDefault("IgnoreCase", false);
			KeepEncoding = x.AttributeValueOrDefault("KeepEncoding", false);
			// Compiled as a template and then passed to int.Parse, so a non-numeric group raises
			// FormatException.
			Group = x.AttributeValueOrDefault("Group", "1");
			base.LoadConfig(x, hasChildren);
		}

		public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null)
		{
			string document = fetchedResult.Body;

			if (Children.Any())
			{
				List<AbstractParser> p =
				(headers != null
					? Children.Where(e => !e.CacheAndHide && headers.Any(f => f.Identifier.Equals(e.Identifier))).ToList()
					: Children);

				if (!p.Any()) return null;

				List<AbstractParser> toHide = Children.Where(e => e.CacheAndHide).ToList();

				string expr = Connector.CompileTemplate(model, Expr);
				if (KeepEncoding) expr = WebUtility.HtmlEncode(expr);

				// A group number beyond the pattern's groups gives an empty Value rather than an
				// error.
				int group = int.Parse(Connector.CompileTemplate(model, Group));

				var matches = Regex.Matches(document, expr, _GetOptions());

				var result = new ResultCell[matches.Count, p.Count];

				int j = 0;

				for (int i = 0, c = matches.Count; i < c; i++)
				{
					string doc = matches[i].Groups[group].Value;

					int k = 0;

					// this will handle the hidden values with cache on
					foreach (AbstractParser e in toHide)
					{
						// countRows is always 0 here, so children get no row index in this parser.
						e.ParseHiddenValue(model, doc, 0);
					}

					foreach (AbstractParser e in p)
					{
						e.ParseValue(j, k, result, model, doc, 0);
						k++;
					}

					j++;
				}

				return result;
			}

			if (headers != null && !CacheAndHide && !headers.Any(e => e.Identifier.Equals(Identifier))) return null;

			if (CacheAndHide)
			{
				ParseHiddenValue(model, document, 0);
				return null;
			}

			var f = new ResultCell[1, 1];
			ParseValue(0, 0, f, model, document);
			return f;
		}

		public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment, int? countRows = null)
		{
			string value = GetValue(model, fragment);

			result[row, col] = this.Convert(value);
		}

		public override void ParseHiddenValue(ConnectorModel model, object fragment, int? countRows)
		{
			string value = GetValue(model, fragment);
			AddCacheItem(Convert(value).Value.ToString(), model);
		}

		private string GetValue(ConnectorModel model, object fragment)
		{
			string document;

			// Only an exact JObject is rendered as indented JSON text; any other fragment is cast
			// to string.
			if (fragment.GetType() == typeof(JObject))
			{
				document = ((JObject)fragment).ToString(Formatting.Indented);
			}
			else
			{
				document = (string)fragment;
			}

			string expr = Connector.CompileTemplate(model, Expr);

			int group = int.Parse(Connector.CompileTemplate(model, Group));

			// Only the first match counts; when nothing matches, GetValue returns null.
			Match match = Regex.Match(document, expr, _GetOptions());

			string value = null;

			if (match.Success)
			{
				value = match.Groups[group].Value;
			}

			return value;
		}

		private RegexOptions _GetOptions()
		{
			RegexOptions options = RegexOptions.None;

			if (IgnoreCase)
			{
				options |= RegexOptions.IgnoreCase;
			}

			return options;
		}

		public override System.Type ParseValueExpects()
		{
			return typeof(HtmlNode);
		}
	}
}
