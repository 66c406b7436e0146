using System;
using System.Collections.Generic;
using System.Linq;

namespace SeoTools.Utils
{
    /// <summary>
    /// Joins and cuts the two-dimensional result grids that connector parsers return.
    /// </summary>
    public static class GridExtensions
    {
        /// <summary>
        /// Puts the grids side by side, in list order; a grid with fewer rows leaves its lower
        /// cells empty (default).
        /// </summary>
        public static T[,] ConcatHorizontal<T>(this List<T[,]> grids)
        {
            var rows = grids.Count == 0 ? 0 : grids.Max(g => g.GetLength(0));
            var result = new T[rows, grids.Sum(g => g.GetLength(1))];
            var offset = 0;
            foreach (var grid in grids)
            {
                for (var r = 0; r < grid.GetLength(0); r++)
                    for (var c = 0; c < grid.GetLength(1); c++)
                        result[r, offset + c] = grid[r, c];
                offset += grid.GetLength(1);
            }
            return result;
        }

        /// <summary>
        /// Puts the row above the grid; a null grid gives the row alone.
        /// </summary>
        public static T[,] ConcatVertical<T>(this T[] row, T[,] grid)
        {
            var gridRows = grid?.GetLength(0) ?? 0;
            var result = new T[gridRows + 1, Math.Max(row.Length, grid?.GetLength(1) ?? 0)];
            for (var c = 0; c < row.Length; c++)
                result[0, c] = row[c];
            for (var r = 0; r < gridRows; r++)
                for (var c = 0; c < grid.GetLength(1); c++)
                    result[r + 1, c] = grid[r, c];
            return result;
        }

        /// <summary>
        /// The first rows of the grid (all of them when it has fewer).
        /// </summary>
        public static T[,] TakeRows<T>(this T[,] grid, int count)
        {
            var rows = Math.Min(count, grid.GetLength(0));
            var result = new T[rows, grid.GetLength(1)];
            for (var r = 0; r < rows; r++)
                for (var c = 0; c < grid.GetLength(1); c++)
                    result[r, c] = grid[r, c];
            return result;
        }

        /// <summary>
        /// The values of one column, top to bottom, each taken through the selector.
        /// </summary>
        public static object[] SliceColumnWithSelector<T>(this T[,] grid, int column, Func<T, object> selector)
        {
            return Enumerable.Range(0, grid.GetLength(0)).Select(r => selector(grid[r, column])).ToArray();
        }
    }
}
