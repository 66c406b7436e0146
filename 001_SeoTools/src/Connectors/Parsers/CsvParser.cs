/*
 * Turns a delimited text response into a table: either the raw grid or the columns asked for by
 * header fields. Field elements become the declared headers, and attributes set the separator,
 * header-row flag, rows to skip and default converter name. Parse splits the body and drops the
 * skipped rows, and the first remaining row then names the columns. Requested fields are matched
 * to those names. A field with an expression is rendered as a Razor template over a cloned model
 * that holds the current row's values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CsQuery.ExtensionMethods;
using SeoTools.Razor;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Parsers
{
	public class CsvParser : AbstractParser
	{
		/// <summary>
		/// Built from the Field child elements and returned by GetHeaders.
		/// </summary>
		private ResultField[] _fields;
		private string _separator;
		private bool _hasHeader;
		private string _defaultConverter;
		private int _skipRowsAtStart;

		private System.Lazy<Converters.IConverter> DefaultConverter { get; set; }

		public CsvParser(XElement xElement, AbstractConnector connector)
			: base(connector)
		{
			LoadConfig(xElement, false);

			// Used only by ParseWithoutHeaders, which builds the converter from the name set in
			// LoadConfig on first use.
			DefaultConverter = new System.Lazy<Converters.IConverter>(() => Converters.ConverterFactory.Build(_defaultConverter, null));
		}

		public sealed override void LoadConfig(XElement x, bool hasChildren = false)
		{
			_fields =
				x.Elements()
					.Where(e => e.Name == "Field")
					.Select(ResultField.Build)
					.ToArray();

			_separator = x.AttributeValueOrDefault("Separator", ";");
			_hasHeader = x.AttributeValueOrDefault("HasHeader", true);
			// Skipped rows go before the header row is taken, so the header is the first row left
			// after skipping.
			_skipRowsAtStart = x.AttributeValueOrDefault("SkipRowsAtStart", 0);
            
			if (!_hasHeader)
            {
				throw new NotImplementedException("HasHeader=false has not yet been implemented.");
            }

			_defaultConverter = x.AttributeValueOrDefault("DefaultConverter", "string");

			base.LoadConfig(x, hasChildren);
		}

		public override ResultField[] GetHeaders()
		{
			if (_fields.Length == 0)
			{
				// With no Field elements, a single field made from this parser is returned.
				return new[] {_MakeResultField(this)};
			}

			return _fields;
		}

		public override void ParseValue(int row, int col, ResultCell[,] result, ConnectorModel model, dynamic fragment, int? countRows = null)
		{
			// CSV is parsed only as the whole response, never as a fragment of another parser.
			throw new NotSupportedException();
		}

		public override void ParseHiddenValue(ConnectorModel model, dynamic fragment, int? countRows)
		{
			throw new NotSupportedException();
		}

		public override Type ParseValueExpects()
		{
			return null;
		}

		public override ResultCell[,] Parse(FetchResult fetchResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null)
		{
			var rows = StringUtils.ParseCsv(fetchResult.Body, _separator, fetchResult.Encoding);

			// This check counts rows before SkipRowsAtStart is applied.
			if (rows.Count == 0)
			{
				throw new Exception("Empty document.");
			}

			if (_skipRowsAtStart > 0)
			{
				rows = rows.Skip(_skipRowsAtStart).ToList();

				if (rows.Count == 0)
				{
					throw new Exception("Empty document.");
				}
			}

			if (headers == null)
			{
				return ParseWithoutHeaders(rows, fetchResult, model, headers, cursor);
			}
			
			return ParseWithHeaders(rows, fetchResult, model, headers, cursor);
		}

		private ResultCell[,] ParseWithoutHeaders(List<string[]> rows, FetchResult fetchResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null)
		{
			// Every cell goes through the default converter; the column count follows the width of
			// the first row.
			var result = new ResultCell[rows.Count - 1, rows[0].Length];

			for (var row = 0; row < rows.Count - 1; row++)
			{
				for (var col = 0; col < rows[0].Length; col++)
				{
					result[row, col] = AbstractParser.Convert(DefaultConverter.Value, rows[row + 1][col], "", "");
				}
			}

			return result;
		}

		private ResultCell[,] ParseWithHeaders(List<string[]> rows, FetchResult fetchResult, ConnectorModel model, ResultField[] headers = null, PageCursor cursor = null)
		{
			string[] header = rows[0];

			// Each requested field looks up its column by Tag, or by Identifier when Tag is empty,
			// using a case-insensitive comparison in the current culture; Index is -1 if the name
			// is absent. For example, header "Url;Clicks" and Identifier "clicks" give Index 1.
			var headerTraversal = headers.Select(e => new {
				Key = (!string.IsNullOrEmpty(e.Tag) ? e.Tag : e.Identifier)
				, Index = header.IndexOf(f => f.Equals((!string.IsNullOrEmpty(e.Tag) ? e.Tag : e.Identifier), StringComparison.CurrentCultureIgnoreCase))
				, e.Expr
				, e.Identifier
			}).ToArray();


			var result = new ResultCell[rows.Count - 1, headers.Length];

			var m = model.Clone();
			
			for(var row = 1; row < rows.Count; row++)
			{
				for (int i = 0; i < headers.Length; i++)
				{
					// All found columns are written into the clone's Dictionary, keyed by
					// Identifier, before any expression renders, so an expression can use any
					// column in the row.
					if(headerTraversal[i].Index != -1)
					{
						m.Dictionary[headerTraversal[i].Identifier] = rows[row][headerTraversal[i].Index];
                    }
                }
				
				for(var col = 0; col < headers.Length; col++)
				{
					if(!string.IsNullOrEmpty(headerTraversal[col].Expr))
					{
						// An expression takes priority over a direct column, even when the column
						// exists.
						var calculatedValue = RazorMethods.Render(Connector.GetRazorTemplate(headerTraversal[col].Expr), m);

						// Output rows are shifted by one because row 0 of the input is the header.
						result[row - 1, col] = AbstractParser.Convert(headers[col].Converter, calculatedValue, "", "");
					}
					else if(headerTraversal[col].Index != -1)
					{
						var value = rows[row][headerTraversal[col].Index];

						result[row - 1, col] = AbstractParser.Convert(headers[col].Converter, value, "", "");
					}
					else
					{
						// A field with no matching column and no expression gets a null cell.
						result[row - 1, col] = new ResultCell(null);
					}
				}
            }

			return result;
		}
	}
}
