/*
 * Converts between worksheet value grids and ResultCell grids, and builds formula text for wizard
 * functions. The ConvertToResultCellArray overloads wrap a scalar, a 2-D array or a list of rows
 * into cells. The ConvertToObjectArray overloads unwrap one grid, or a stack of grids, into
 * objects, with an optional selector and transpose. BuildFormula serialises parameters into a
 * function call, optionally wrapped in Dump, and EvalFormulaParameters evaluates bracketed
 * parameters as worksheet expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using log4net;
using Newtonsoft.Json;
using SeoTools.Utils;
using SeoTools.Connectors;
using SeoToolsUI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard
{
	public static class TaskPaneWizardUtils
	{
		internal static ResultCell[,] ConvertToResultCellArray(object input)
		{
			return new ResultCell[1, 1] { { new ResultCell { Value = input } } };
		}

		internal static ResultCell[,] ConvertToResultCellArray(object[,] input)
		{
			int x = input.GetLength(0);
			int y = input.GetLength(1);

			var result = new ResultCell[x, y];

			for (int i = 0; i < x; i++)
				for (int j = 0; j < y; j++)
					result[i, j] = new ResultCell { Value = input[i, j] };

			return result;
		}

		internal static ResultCell[,] ConvertToResultCellArray(List<ResultCell[]> input)
		{
			int x = input.Count;
			// Width is taken from the first row, so every row must be at least that long; any
			// extra cells are ignored.
			int y = x > 0 ? input[0].Length : 0;

			var result = new ResultCell[x, y];

			for (int i = 0; i < x; i++)
				for (int j = 0; j < y; j++)
					result[i, j] = input[i][j];

			return result;
		}

		internal static object[,] ConvertToObjectArray(List<ResultCell[,]> inputs,
			Func<ResultCell, object> selector = null, bool transpose = false)
		{
			if (inputs == null || inputs.Count == 0)
				return new object[0, 0];

			selector = selector ?? (x => x.Value);

			// Grids are stacked vertically: heights add up and the width comes from the first
			// grid, e.g. grids of 2x3 and 4x3 give 6x3, or 3x6 when transposed.
			int rows = inputs.Sum(input => input.GetLength(0));
			int cols = inputs[0].GetLength(1);
			var a1 = new object[transpose ? cols : rows, transpose ? rows : cols];

			int i1 = 0;
			foreach (ResultCell[,] input in inputs)
			{
				int nrows = input.GetLength(0);

				for (int i = 0; i < nrows; i++)
				{
					for (int j = 0; j < cols; j++)
					{
						// i1 counts rows across all grids, so each grid continues where the
						// previous one ended; null cells stay null and never reach the selector.
						a1[transpose ? j : i1, transpose ? i1 : j] = input[i, j] != null
							                                             ? selector(input[i, j])
							                                             : null;
					}

					i1++;
				}
			}

			return a1;
		}

		internal static object[,] ConvertToObjectArray(ResultCell[,] input,
			Func<ResultCell, object> selector = null, bool transpose = false)
		{
			selector = selector ?? (x => x.Value);

			int rows = input.GetLength(0);
			int cols = input.GetLength(1);

			var result = new object[transpose ? cols : rows, transpose ? rows : cols];

			for (int i = 0; i < rows; i++)
				for (int j = 0; j < cols; j++)
					result[transpose ? j : i, transpose ? i : j] = input[i, j] != null
						                                               ? selector(input[i, j])
						                                               : null;

			return result;
		}

		internal static string BuildFormula(
			string functionName, object[] ps, bool dump, bool transpose)
		{
			var sb = new StringBuilder();

			sb.Append("=");

			if (dump)
				sb.Append("Dump(");

			sb.Append(functionName);
			sb.Append("(");

			for (int i = 0; i < ps.Length; i++)
			{
				object p = ps[i];

				if (p != null)
				{
					if (p is string)
					{
						var s = (string) p;

						// A bracketed string is inserted unquoted as a raw expression, e.g.
						// "[A1:A5]" becomes A1:A5. Other strings are escaped and chunked with a
						// limit of 255, and the quoted chunks are joined with &.
						if (s.StartsWith("[") && s.EndsWith("]"))
						{
							sb.Append(s.Substring(1, s.Length - 2));
						}
						else
						{
							var chunks =
								ExcelUtils.EscapeAndSplitIntoChunks(s, 255);

							sb.Append(String.Join("&", chunks.Select(e => "\"" + e + "\"")));
						}
					}
					else if (p is int)
						sb.Append((int) p);
					else if (p is long)
						sb.Append((long) p);
					else if (p is double)
						sb.Append(((double) p).ToString(System.Globalization.CultureInfo.InvariantCulture));
					else if (p is DateTime)
					{
						var date = (DateTime) p;
						if (!DateTimeUtils.IsNullDate(date))
							sb.Append("\"").Append(date.ToString("yyy-MM-dd")).Append("\"");
					}
					else if (p is bool)
						sb.Append((bool) p ? "TRUE" : "FALSE");
					else if (p is ITaskPaneWizardValueType)
						sb.Append(((ITaskPaneWizardValueType) p).SerializeAsFormula());
					else
						throw new NotImplementedException();
				}

				// A null parameter still gets its comma, which keeps later arguments in position,
				// e.g. ("a", null, 5) yields F("a",,5).
				if (i < ps.Length - 1)
					sb.Append(",");
			}

			sb.EatLeft(',');

			sb.Append(")");

			if (dump)
			{
				// Transpose only adds a second argument to Dump, e.g. =Dump(F(...),TRUE).
				if (transpose)
					sb.Append(",TRUE");

				sb.Append(")");
			}

			return sb.ToString();
		}

		internal static object[] EvalFormulaParameters(object[] parameters)
		{
			var result = new object[parameters.Length];

			for (int i = 0; i < parameters.Length; i++)
			{
				string s = parameters[i] as string;
				// Only bracketed strings without double quotes are evaluated; a multi-cell result,
				// whether 2-D or 1-D, is joined into one newline-separated string.
				if (s != null && s.StartsWith("[") && s.EndsWith("]") && !s.Contains("\""))
				{
					object tmp = ExcelUtils.Eval(s.Substring(1, s.Length - 2));
					result[i] = tmp is object[,]
						            ? String.Join("\n", ((object[,]) tmp).ConvertTo1DArray())
						            : tmp is object[] ? String.Join("\n", (object[]) tmp) : tmp;
				}
				else
				{
					result[i] = parameters[i];
				}
			}

			return result;
		}
	}
}
