/*
 * Array helpers for the values that go to and come from Excel: one-dimensional lists become
 * one-column blocks, blocks are transposed, flattened or cut into parts, argument arrays get a
 * value appended or their first value taken off, and tables and object lists become blocks with a
 * header row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace SeoTools.Utils
{
    public static class ArrayUtils
    {
        /// <summary>
        /// One row per item in a single column, so a list of three values spills as 3 rows by 1
        /// column.
        /// </summary>
        public static object[,] Transpose<T>(this IEnumerable<T> items)
        {
            var list = items.ToList();
            var result = new object[list.Count, 1];
            for (var i = 0; i < list.Count; i++)
                result[i, 0] = list[i];
            return result;
        }

        /// <summary>
        /// Swaps rows and columns.
        /// </summary>
        public static T[,] Transpose<T>(T[,] array)
        {
            var rows = array.GetLength(0);
            var cols = array.GetLength(1);
            var result = new T[cols, rows];
            for (var r = 0; r < rows; r++)
                for (var c = 0; c < cols; c++)
                    result[c, r] = array[r, c];
            return result;
        }

        /// <summary>
        /// All values row by row.
        /// </summary>
        public static object[] ConvertTo1DArray(this object[,] array)
        {
            var rows = array.GetLength(0);
            var cols = array.GetLength(1);
            var result = new object[rows * cols];
            for (var r = 0; r < rows; r++)
                for (var c = 0; c < cols; c++)
                    result[r * cols + c] = array[r, c];
            return result;
        }

        /// <summary>
        /// A block of one row or one column becomes a plain array; any other block gives false
        /// and a null vector.
        /// </summary>
        public static bool TryVectorize(object[,] array, out object[] vector)
        {
            if (array.GetLength(0) == 1 || array.GetLength(1) == 1)
            {
                vector = array.ConvertTo1DArray();
                return true;
            }
            vector = null;
            return false;
        }

        /// <summary>
        /// The first column without its first cell, i.e. what goes below a formula cell; null
        /// when there is only one row.
        /// </summary>
        public static object[,] FirstColumnExceptFirstElement(object[,] data)
        {
            var rows = data.GetLength(0);
            if (rows <= 1 || data.GetLength(1) == 0) return null;
            var result = new object[rows - 1, 1];
            for (var r = 1; r < rows; r++)
                result[r - 1, 0] = data[r, 0];
            return result;
        }

        /// <summary>
        /// Every row without its first column, i.e. what goes to the right of a formula cell; null
        /// when there is only one column.
        /// </summary>
        public static object[,] AllColumnsExceptTheFirst(object[,] data)
        {
            var rows = data.GetLength(0);
            var cols = data.GetLength(1);
            if (cols <= 1 || rows == 0) return null;
            var result = new object[rows, cols - 1];
            for (var r = 0; r < rows; r++)
                for (var c = 1; c < cols; c++)
                    result[r, c - 1] = data[r, c];
            return result;
        }

        /// <summary>
        /// A new array with item added at the end.
        /// </summary>
        public static T[] Append<T>(T[] array, T item)
        {
            var result = new T[array.Length + 1];
            Array.Copy(array, result, array.Length);
            result[array.Length] = item;
            return result;
        }

        /// <summary>
        /// Takes the first value off the array and returns it; the array keeps the rest.
        /// </summary>
        public static T Shift<T>(ref T[] array)
        {
            var first = array[0];
            array = array.Skip(1).ToArray();
            return first;
        }

        /// <summary>
        /// A header row with the column names, then one row per data row. With convert, empty
        /// values become "" and numbers, dates, booleans and text keep their type, anything else
        /// becomes its text; without it every value is its text.
        /// </summary>
        public static object[,] Convert(DataTable table, bool convert)
        {
            var cols = table.Columns.Count;
            var result = new object[table.Rows.Count + 1, cols];
            for (var c = 0; c < cols; c++)
                result[0, c] = table.Columns[c].ColumnName;
            for (var r = 0; r < table.Rows.Count; r++)
            {
                for (var c = 0; c < cols; c++)
                {
                    var value = table.Rows[r][c];
                    result[r + 1, c] = convert ? ConvertValue(value) : (value == null || value is DBNull ? "" : value.ToString());
                }
            }
            return result;
        }

        private static object ConvertValue(object value)
        {
            if (value == null || value is DBNull) return "";
            if (value is string || value is bool || value is DateTime || value is double) return value;
            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is decimal)
                return System.Convert.ToDouble(value);
            return value.ToString();
        }

        /// <summary>
        /// One row per item with the public properties named in selector (comma-separated, case
        /// ignored; empty or "*" means all of them), preceded by a header row of the property
        /// names when includeHeaders is set. Null values become "".
        /// </summary>
        public static object[,] SelectFields<T>(IEnumerable<T> items, string selector, bool includeHeaders)
        {
            var all = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            PropertyInfo[] properties;
            if (string.IsNullOrWhiteSpace(selector) || selector.Trim() == "*")
            {
                properties = all;
            }
            else
            {
                properties = selector.Split(',')
                    .Select(e => e.Trim())
                    .Where(e => e.Length > 0)
                    .Select(e => all.FirstOrDefault(p => p.Name.Equals(e, StringComparison.OrdinalIgnoreCase))
                                 ?? throw new ArgumentException("Unknown field: " + e, nameof(selector)))
                    .ToArray();
            }

            var list = items.ToList();
            var offset = includeHeaders ? 1 : 0;
            var result = new object[list.Count + offset, properties.Length];
            for (var c = 0; c < properties.Length; c++)
            {
                if (includeHeaders) result[0, c] = properties[c].Name;
                for (var r = 0; r < list.Count; r++)
                    result[r + offset, c] = properties[c].GetValue(list[r]) ?? "";
            }
            return result;
        }
    }
}
