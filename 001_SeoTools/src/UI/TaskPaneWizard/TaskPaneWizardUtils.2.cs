using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard
{
    public static class TaskPaneWizardUtils
    {
        /// <summary>
        /// Wraps a single value as a 1x1 grid, so callers can treat scalar and range results the
        /// same way.
        /// </summary>
        internal static ResultCell[,] ToSingleCellGrid(object value)
        {
            var o = new ResultCell[1, 1];
            o[0, 0] = new ResultCell { Value = value };
            return o;
        }

        internal static ResultCell[,] ToResultGridFromObjects(object[,] value)
        {
            var height = value.GetLength(0);
            var width = value.GetLength(1);
            var o = new ResultCell[height, width];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    o[y, x] = new ResultCell { Value = value[y, x] };
                }
            }

            return o;
        }

        /// <summary>
        /// The width comes from the first row. Every later row must be at least that long, and
        /// longer rows are cut to it. An empty list gives a 0x0 grid.
        /// </summary>
        internal static ResultCell[,] ToResultGridFromRows(List<ResultCell[]> values)
        {
            var height = values.Count;
            var width = 0;
            if (height > 0)
            {
                width = values[0].Length;
            }

            var o = new ResultCell[height, width];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    o[y, x] = values[y][x];
                }
            }

            return o;
        }

        /// <summary>
        /// Stacks the blocks top to bottom, in list order. The width comes from the first block
        /// only, so every block must be at least that wide; extra columns are dropped. A null or
        /// empty list gives a 0x0 grid.
        /// </summary>
        internal static object[,] ToObjectGridFromBlocks(List<ResultCell[,]> resultsArray, Func<ResultCell, object> valueConverter = null, bool horizontal = false)
        {
            if (valueConverter == null)
            {
                valueConverter = res => res.Value;
            }

            if (resultsArray != null)
            {
                var maxHeight = resultsArray.Sum(res => res.GetLength(0));
                var maxWidth = (resultsArray.Count > 0) ? resultsArray[0].GetLength(1) : 0;
                // With horizontal set, the stacked grid is transposed, so each block row becomes a
                // column. Example: blocks of 2x3 and 4x3 give 6x3, or 3x6 when horizontal.
                var result = new object[horizontal ? maxWidth : maxHeight, horizontal ? maxHeight : maxWidth];
                // Running row index across all blocks; it continues from one block into the next.
                var offsetY = 0;
                foreach (var res in resultsArray)
                {
                    var height = GetDimensionLength(res, 0);
                    for (var y = 0; y < height; y++)
                    {
                        for (var x = 0; x < maxWidth; x++)
                        {
                            // Null cells stay null and never reach the converter.
                            result[horizontal ? x : offsetY, horizontal ? offsetY : x] = (res[y, x] != null) ? valueConverter(res[y, x]) : null;
                        }

                        offsetY++;
                    }
                }

                return result;
            }

            return new object[0, 0];
        }

        internal static object[,] ToObjectGrid(ResultCell[,] resultsArray, Func<ResultCell, object> valueConverter = null, bool horizontal = false)
        {
            if (valueConverter == null)
            {
                valueConverter = res => res.Value;
            }

            var height = GetDimensionLength(resultsArray, 0);
            var width = GetDimensionLength(resultsArray, 1);
            // With horizontal set, the output is the transpose: a 2x3 input gives 3x2.
            var result = new object[horizontal ? width : height, horizontal ? height : width];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    result[horizontal ? x : y, horizontal ? y : x] = (resultsArray[y, x] != null) ? valueConverter(resultsArray[y, x]) : null;
                }
            }

            return result;
        }

        /// <summary>
        /// With bracket set, the whole call is wrapped in "[...]", with "|" before the closing
        /// bracket when keysInFormulas is set. Unsupported parameter types throw
        /// NotSupportedException.
        /// </summary>
        internal static string BuildFormula(string funName, object[] parameters, bool bracket, bool keysInFormulas)
        {
            StringBuilder formula = NewStringBuilder();
            formula.Append("=");
            if (bracket)
            {
                AppendText(formula, "[");
            }

            formula.Append(funName).Append("(");
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                if (parameter is bool)
                {
                    formula.Append((bool)parameter ? "TRUE" : "FALSE");
                }
                else if (parameter is int)
                {
                    AppendInt(formula, (int)parameter);
                }
                else if (parameter is long)
                {
                    AppendLong(formula, (long)parameter);
                }
                else if (parameter is double)
                {
                    AppendDouble(formula, (double)parameter);
                }
                else if (parameter is DateTime)
                {
                    var dt = (DateTime)parameter;
                    if (!DateTimeUtils.IsNullDate(dt))
                    {
                        formula.Append("\"").Append(dt.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture)).Append("\"");
                    }
                }
                else if (parameter is string)
                {
                    var paramStr = (string)parameter;
                    // A string in braces is formula text, inserted without quotes or escaping.
                    if (paramStr.StartsWith("{") && paramStr.EndsWith("}"))
                    {
                        AppendText(formula, paramStr.Substring(1, paramStr.Length - 2));
                    }
                    else
                    {
                        // Excel string literals in a formula are limited to 255 characters, so
                        // longer text is split into quoted pieces joined with "&".
                        var chunks = ExcelUtils.EscapeAndSplitIntoChunks(paramStr, 255);
                        AppendText(formula, string.Join("&", chunks.Select(s => "\"" + s + "\"")));
                    }
                }
                else if (parameter is ITaskPaneWizardValueType)
                {
                    formula.Append(((ITaskPaneWizardValueType)parameter).SerializeAsFormula());
                }
                else if (parameter != null)
                {
                    throw new NotSupportedException();
                }

                if (i < parameters.Length - 1)
                {
                    formula.Append(",");
                }
            }

            StringBuilderUtils.EatLeft(formula, ',');
            formula.Append(")");
            if (bracket)
            {
                if (keysInFormulas)
                {
                    formula.Append("|");
                }

                formula.Append("]");
            }

            return formula.ToString();
        }

        /// <summary>
        /// Returns a new array and leaves the input unchanged. Only strings wrapped in braces are
        /// evaluated; all other values are copied as they are.
        /// </summary>
        internal static object[] PrepareFormulaValues(object[] parameters)
        {
            var newParams = new object[parameters.Length];
            for (var x = 0; x < parameters.Length; x++)
            {
                newParams[x] = parameters[x];
                var s = parameters[x] as string;
                if (s != null)
                {
                    if (s.StartsWith("{") && s.EndsWith("}"))
                    {
                        // should be passed as formula
                        var param = ExcelUtils.Eval(s.Substring(1, s.Length - 2));
                        // An array result, whether 2-D (flattened first) or 1-D, becomes one
                        // newline-separated string. Any other result replaces the parameter directly.
                        if (param is object[,])
                        {
                            newParams[x] = string.Join("\n", ArrayUtils.ConvertTo1DArray((object[,])param));
                        }
                        else if (param is object[])
                        {
                            newParams[x] = string.Join("\n", (object[])param);
                        }
                        else
                        {
                            newParams[x] = param;
                        }
                    }
                }
            }

            return newParams;
        }

        internal static int GetDimensionLength(Array array, int dimension) { return array.GetLength(dimension); }
        internal static StringBuilder NewStringBuilder() { return new StringBuilder(); }
        internal static StringBuilder AppendText(StringBuilder builder, string value) { return builder.Append(value); }
        internal static bool StartsWithText(string @string, string value) { return @string.StartsWith(value); }
        internal static bool EndsWithText(string @string, string value) { return @string.EndsWith(value); }
        internal static int GetStringLength(string @string) { return @string.Length; }
        internal static string SliceText(string @string, int startIndex, int length) { return @string.Substring(startIndex, length); }
        internal static string JoinWith(string separator, IEnumerable<string> values) { return string.Join(separator, values); }
        internal static StringBuilder AppendInt(StringBuilder builder, int value) { return builder.Append(value); }
        internal static StringBuilder AppendLong(StringBuilder builder, long value) { return builder.Append(value); }
        internal static StringBuilder AppendDouble(StringBuilder builder, double value) { return builder.Append(value.ToString(CultureInfo.InvariantCulture)); }
        internal static string JoinObjects(string separator, object[] values) { return string.Join(separator, values); }
    }
}
