/*
 * Reads values from a fetched JSON document with path expressions, either as one cell or as a
 * table whose rows are the tokens selected by the parser's own expression. When the parser has
 * children, Parse selects the row tokens and passes each one to every child. Hidden children cache
 * a value through ParseHiddenValue, and visible children each fill one column through ParseValue.
 * WrapedInFunction can flag a keys wrapper, which turns each selected object's properties into
 * key/value rows. Every call compiles the expressions against the model, so template values can
 * change the path from run to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ExcelDna.Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using SeoTools.Utils.JsonFlatObject;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers
{
	public class JsonPathParser : AbstractParser
	{
		/// <summary>
		/// Comma-separated property names passed one at a time to PromoteNamedPropertiesToParents
		/// before the row expression runs; null or empty skips that step.
		/// </summary>
		private string _flatObjects;
		/// <summary>
		/// Only used in keys mode: true, the default, sorts property names numerically; false keeps
		/// document order.
		/// </summary>
		private bool _sortObjects;

		public string Expr { get; set; }
		public bool CachedSource { get; set; }

		public JsonPathParser(XElement xElement, AbstractConnector connector) : base(connector)
		{
			LoadConfig(xElement);
		}

		public sealed override void LoadConfig(XElement x, bool hasChildren = true)
		{
			Expr = x.AttributeValueOrThrow<string>("Expr").Trim();
			CachedSource = x.AttributeValueOrDefault("CachedSource", false);

			base.LoadConfig(x, hasChildren);

			_flatObjects = x.AttributeValueOrDefault<string>("FlatObjects");
			_sortObjects = x.AttributeValueOrDefault("SortObjects", true);
		}

		public override ResultCell[,] Parse(FetchResult fetchedResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null)
		{
			if (Children.Any())
			{
				// With headers, only visible children whose Identifier was requested become
				// columns, kept in Children order; without headers every child is a column, hidden
				// ones included.
				List<AbstractParser> p =
					(headers != null
						? Children.Where(e => !e.CacheAndHide && headers.Any(f => f.Identifier.Equals(e.Identifier))).ToList()
						: Children);

				// When no column was requested, return before any hidden child runs, so nothing is
				// cached either.
				if (!p.Any()) return null;
				
				List<AbstractParser> toHide = Children.Where(e => e.CacheAndHide).ToList();

				string expr = Connector.CompileTemplate(model, Expr);
				expr = expr.WrapedInFunction("keys", out bool keys);
				var nodes = GetNodes(fetchedResult.JDocument, expr);
				var tokens = GetTokens(nodes, keys);
				var result = new ResultCell[tokens.Count, p.Count];

				// j and row advance together; row goes in as countRows, so a ReturnRow child
				// writes the zero-based index, for example "2" for the third token.
				int j = 0;
				int i = 0;
				int row = 0;

				foreach (JToken token in tokens)
				{
					// this will handle the hidden values with cache on
					foreach (AbstractParser e in toHide)
					{
						// Hidden children run before the visible columns of the same token.
						e.ParseHiddenValue(model, token, row);
					}

					i = 0;
					foreach (AbstractParser e in p)
					{
						e.ParseValue(j, i, result, model, token, row);
						i++;
					}

					row++;
					j++;
				}

				return result;
			}

			// Single-value mode: a parser that was not requested and is not hidden produces
			// nothing.
			if (headers != null && !CacheAndHide && !headers.Any(e => e.Identifier.Equals(Identifier))) return null;

			JToken htmlDocument = fetchedResult.JDocument;
			if (CacheAndHide)
			{
				// A hidden parser caches from the whole document at row 0 and adds no cell.
				ParseHiddenValue(model, htmlDocument, 0);
				return null;
			}

			var f = new ResultCell[1, 1];
			ParseValue(0, 0, f, model, htmlDocument, 0);
			return f;
		}

		public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, object fragment, int? countRows)
		{
			JToken xNode = null;

			// ParseParent reads from the full document stored under "FetchedResult" in the model's
			// dictionary, not from the row token.
			if (ParseParent)
			{
				xNode = ((FetchResult)model.Dictionary["FetchedResult"]).JDocument;
			}
			else
			{
				xNode = (JToken)fragment;
			}

			ExprHandler expr = new ExprHandler(Connector.CompileTemplate(model, Expr));

			if (expr.ReturnRow)
			{
				// A null countRows gives an empty string here.
				result[row, col] = Convert(countRows.ToString());
				return;
			}

			if (expr.ReturnKey)
			{
				var name = xNode.ToObject<JProperty>().Name;
				result[row, col] = Convert(name);
				return;
			}

			IEnumerable<JToken> tokens = xNode.SelectTokens(expr.Expr);
			string value = null;

			// ReturnLength always yields the count (three matches give "3", one gives "1"). With
			// several matches, ReturnCsvFormat joins the token texts with commas; otherwise the
			// expression is rejected.
			if(tokens.Count() > 1 || expr.ReturnLength)
			{
				if(expr.ReturnLength)
				{
					value = tokens.Count().ToString();
				}
				else if(expr.ReturnCsvFormat)
				{
					value = string.Join(",", tokens);
				}
				else
				{
					throw new Exception($"Multiple path returned{Environment.NewLine}{expr.Expr}");
				}

			}
			else
			{ 

				// No match leaves value null, which is what Convert receives.
				if (tokens.Count() > 0)
				{
					value = tokens.First().ToString();
				}

				if (expr.ReturnCsvFormat && !string.IsNullOrEmpty(value))
				{
					value = StringUtils.FlatArray(value);
				}
			}

			result[row, col] = this.Convert(value);
		}

		/// <summary>
		/// Mirrors ParseValue but stores the result with AddCacheItem, and always reads the given
		/// fragment because ParseParent is not checked here.
		/// </summary>
		public override void ParseHiddenValue(ConnectorModel model, object fragment, int? countRows)
		{
			JToken xNode = (JToken)fragment;

			ExprHandler expr = new ExprHandler(Connector.CompileTemplate(model, Expr));

			if (expr.ReturnRow)
			{
				AddCacheItem(countRows.ToString(), model);
				return;
			}

			if (expr.ReturnKey)
			{
				var name = xNode.ToObject<JProperty>().Name;
				AddCacheItem(Convert(name).ToString(), model);
				return;
			}

			IEnumerable<JToken> tokens = xNode.SelectTokens(expr.Expr);
			string value = null;

			if (tokens.Count() > 1 || expr.ReturnLength)
			{
				if (expr.ReturnLength)
				{
					value = tokens.Count().ToString();
				}
				else if (expr.ReturnCsvFormat)
				{
					value = string.Join(",", tokens);
				}
				else
				{
					throw new Exception($"Multiple path returned{Environment.NewLine}{expr.Expr}");
				}
			}
			else
			{
				if (tokens.Count() > 0)
				{
					value = tokens.First().ToString();
				}

				if (expr.ReturnCsvFormat && !string.IsNullOrEmpty(value))
				{
					value = StringUtils.FlatArray(value);
				}
			}

			AddCacheItem(Convert(value).Value.ToString(), model);
		}

		public override Type ParseValueExpects()
		{
			return typeof(JToken);
		}

		private IEnumerable<JToken> GetNodes(JToken obj, string expr)
		{
			// Without FlatObjects the expression runs on the document unchanged.
			if (string.IsNullOrEmpty(_flatObjects)) return obj.SelectTokens(expr);

			var nodes = _flatObjects.Split(',').ToArray();

			var g = obj;

			foreach (var node in nodes)
			{
				// Promotions run in the listed order, each on the result of the one before.
				g = g.PromoteNamedPropertiesToParents(node);
			}

			return g.SelectTokens(expr);
		}

		private List<JToken> GetTokens(IEnumerable<JToken> nodes, bool keys)
		{
			if (!keys) return nodes.ToList();

			// Each selected token is cast to JObject and each property becomes {"key": name,
			// "value": value}; the results from all nodes form one list. When sorting, numeric
			// names come first in ascending order and the others get int.MaxValue and then order
			// by name, so "10","2","b","a" becomes "2","10","a","b".
			return _sortObjects
				? nodes
					.Select(e =>
						((JObject)e).Properties()
						.OrderBy(f => int.TryParse(f.Name, out var num) ? num : int.MaxValue)
						.ThenBy(f => f.Name).Select(f =>
							new JObject(
								new JProperty("key", f.Name),
								new JProperty("value", f.Value)
							)
						)
					)
					.SelectMany(e => e)
					.ToList<JToken>()
				: nodes
					.Select(e =>
						((JObject)e).Properties().Select(f =>
							new JObject(
								new JProperty("key", f.Name),
								new JProperty("value", f.Value)
							)
						)
					)
					.SelectMany(e => e)
					.ToList<JToken>();
		}
	}
}
