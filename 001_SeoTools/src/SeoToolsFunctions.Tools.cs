/*
 * The sheet-wide counterpart of ConvertToValuesInSelection (SeoToolsFunctions.AddIn.cs), for the
 * convert-formulas window's sheet choice.
 */
using System;
using SeoTools.Utils;

namespace SeoTools
{
    public partial class SeoToolsFunctions
    {
        /// <summary>
        /// Converts to values the active sheet of Excel.
        /// </summary>
        public static void ConvertToValuesInSheet()
        {
            try
            {
                var sheet = (Microsoft.Office.Interop.Excel.Worksheet)ExcelApplication.ActiveSheet;
                Microsoft.Office.Interop.Excel.Range usedCells = sheet.UsedRange;
                if (RangeHelper.TestTableConflict(usedCells, "Converting formulas to values"))
                    return;
                if (RangeHelper.TestPivotTableConflict(usedCells, "Converting formulas to values"))
                    return;

                usedCells.Copy();
                usedCells.Cells[1, 1].pastespecial(
                    Microsoft.Office.Interop.Excel.XlPasteType.xlPasteValuesAndNumberFormats);

                RangeHelper.DeleteDumpComments(usedCells);
            }
            catch (Exception ex)
            {
                ConvertFormulasException(ex);
            }
        }
    }
}
