using Microsoft.Office.Interop.Excel;

namespace SeoTools.Utils
{
    /// <summary>
    /// Checks and trims the user's selection before the selection commands (recalculate, convert
    /// to values) walk its cells.
    /// </summary>
    public static class RangeHelper
    {
        /// <summary>True, after telling the user, when the selection overlaps an Excel table.</summary>
        public static bool TestTableConflict(Range selection, string operation)
        {
            foreach (dynamic table in ((Worksheet)selection.Parent).ListObjects)
            {
                if (SeoToolsFunctions.ExcelApplication.Intersect(table.Range, selection) != null)
                {
                    SeoToolsUtils.Alert("The selection overlaps a table. Select cells outside tables.", operation);
                    return true;
                }
            }
            return false;
        }

        /// <summary>True, after telling the user, when the selection overlaps a pivot table.</summary>
        public static bool TestPivotTableConflict(Range selection, string operation)
        {
            foreach (dynamic pivotTable in ((Worksheet)selection.Parent).PivotTables())
            {
                if (SeoToolsFunctions.ExcelApplication.Intersect(pivotTable.TableRange1, selection) != null)
                {
                    SeoToolsUtils.Alert("The selection overlaps a pivot table. Select cells outside pivot tables.", operation);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the part of the selection inside the sheet's used range, so selecting whole
        /// columns does not walk a million empty cells.
        /// </summary>
        public static Range OptimizeSelectedRange(Range selection)
        {
            var used = ((Worksheet)selection.Parent).UsedRange;
            return SeoToolsFunctions.ExcelApplication.Intersect(selection, used) ?? selection;
        }

        public static bool CellContainsError(Range cell)
        {
            return ExcelUtils.IsComError(cell.Value);
        }

        /// <summary>The notes that dumps leave on cells go once the cells hold plain values.</summary>
        public static void DeleteDumpComments(Range range)
        {
            range.ClearComments();
        }
    }
}
