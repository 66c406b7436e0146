/*
 * Describes one output column of a result table, read from an XML element. It also filters a
 * comma-separated field list against the available fields.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors;
using SeoTools.Connectors.Converters;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard
{
	public class ResultField
	{
		public string Identifier { get; set; }
		public string Title { get; set; }
		public string Group { get; set; }
		public string HelpText { get; set; }
		public Type Type { get; set; }
		public string Tag { get; set; }
		public bool Checked { get; set; }
		public IConverter Converter { get; set; }
		public string Expr { get; set; }

		public static string[] PrepFields(string fields, string[] availableFields)
		{
			if (fields == null)
				throw new ArgumentNullException("fields");

			// Entries are trimmed and dropped when empty or unknown, keeping their order and any
			// duplicates, e.g. " a, ,x,b" with a and b available gives [a, b].
			string[] parsed = fields
				.Split(',')
				.Select(e => e.Trim())
				.Where(e => e.Length > 0 && availableFields.Contains(e))
				.ToArray();

			return parsed;
		}

		public static ResultField Build(XElement x)
		{
			var result = new ResultField
			{
				Identifier =
					XmlUtils.AttributeValueOrDefault<string>(x, "Id") ??
					XmlUtils.AttributeValueOrDefault<string>(x, "Identifier")
			};
			result.Title = XmlUtils.AttributeValueOrDefault(x, "Title", result.Identifier);
			result.HelpText = XmlUtils.AttributeValueOrDefault<string>(x, "HelpText");
			result.Group = XmlUtils.AttributeValueOrDefault<string>(x, "Group");
			result.Tag = XmlUtils.AttributeValueOrDefault<string>(x, "Tag");
			result.Checked = XmlUtils.AttributeValueOrDefault(x, "Checked", true);
			result.Expr = XmlUtils.AttributeValueOrDefault<string>(x, "Expr");
			result.Converter = ConverterFactory.Build(x);
			return result;
		}
	}
}
