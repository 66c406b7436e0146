/*
 * Wraps one worksheet value with an optional number format and turns text into typed values. The
 * one-argument Parse tries long, then double, then plain text, and handles a trailing percent
 * sign. The typed Parse converts to a requested type using the current culture and returns null
 * for empty input.
 */
using System;
using System.Threading;

namespace SeoTools.UI.TaskPaneWizard
{
	public class ResultCell
	{
		private object _value;
		/// <summary>
		/// Guid values are stored in their string form.
		/// </summary>
		public object Value { get { return _value; } set { _value = value is Guid ? value.ToString() : value; } }
		public string NumberFormat { get; set; }
		public Action<ResultCell, string> Parser { get; set; }

		public ResultCell() { }

		public ResultCell(object value)
		{
			Value = value;
		}

		public static ResultCell Parse(string input)
		{
			var cell = new ResultCell();

			var isPercent = input.EndsWith("%");
			if (isPercent)
				input = input.Substring(0, input.Length - 1);

			long parsedLong;
			if (long.TryParse(input, out parsedLong))
			{
				cell.Value = parsedLong;
			}
			else
			{
				double parsedDouble;
				if (double.TryParse(input, out parsedDouble))
				{
					cell.Value = parsedDouble;
					cell.NumberFormat = "0.00";
				}
				else
				{
					cell.Value = isPercent ? input + "%" : input;
				}
			}

			if (isPercent && !(cell.Value is string))
			{
				cell.Value = Convert.ToDouble(cell.Value)/100;
				cell.NumberFormat = "0.00%";
			}

			return cell;
		}

		public static ResultCell Parse(string value, Type type)
		{
			var result = new ResultCell();

			var info = Thread.CurrentThread.CurrentCulture;

			if (String.IsNullOrEmpty(value))
				return null;

			if (typeof(int) == type)
			{
				int intResult;
				// A value that fails to parse leaves Value null; the method still returns a cell.
				if (int.TryParse(value, out intResult))
					result.Value = intResult;
			}
			else if (typeof(DateTime) == type)
			{
				result.Value = DateTime.Parse(value);
				result.NumberFormat = info.DateTimeFormat.ShortDatePattern;
			}
			else if (typeof(bool) == type)
			{
				// Only "1", or "true" in any casing, counts as true; everything else is false.
				result.Value = (value.Equals("1") || value.ToLower().Equals("true"));
			}
			else if (typeof(long) == type)
			{
				long longResult;
				if (long.TryParse(value, out longResult))
					result.Value = longResult;
			}
			else if (typeof(double) == type)
			{
				double doubleResult;
				if (double.TryParse(value, out doubleResult))
					result.Value = doubleResult;
			}
			else
			{
				// A literal pair of double quotes stands for the empty string; any other text is
				// trimmed.
				result.Value = value.Equals("\"\"") ? "" : value.Trim();
			}

			return result;
		}
	}
}
