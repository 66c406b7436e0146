/*
 * Counts the formula cells in the current Excel selection, shows a dialog with those counts, and
 * runs the recalculation the user picks. All the work happens in the constructor: counting, then
 * the modal dialog, then the recalculation call.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using SolmeZa.UI.WPF.Controllers;
using SolmeZaUI.ViewModels;
using SolmeZaUI.Views;

namespace SolmeZa.Tools
{
    public class RecalculateWindow
    {
        /// <summary>
        /// Counters filled by CalculateOptionCounters. Blanks and errors count only cells that hold
        /// a formula.
        /// </summary>
        private long formulas = 0;
        private long errors = 0;
        private long blanks = 0;
        public RecalculateWindow()
        {
            this.OpenRecalculateWindow();
        }

        private void OpenRecalculateWindow()
        {
            UIRecalculateModel dataContext = new UIRecalculateModel();
            this.CalculateOptionCounters();
            dataContext.Formulas = string.Format("All cells ({0})", formulas);
            dataContext.Errors = string.Format("Errors ({0})", errors);
            dataContext.Blanks = string.Format("Blanks ({0})", blanks);
            var window = new UIRecalculateWindow(dataContext);

            WindowFactory.SetupWindow(window);
            var openRecalculatePopupWindowResult = window.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true runs a recalculation;
            // closing the dialog or cancelling does nothing.
            if (openRecalculatePopupWindowResult.HasValue && openRecalculatePopupWindowResult.Value)
            {
                // All takes precedence over Errors. When neither flag is set, Blanks is used.
                if (dataContext.AllLevel)
                    SolmeZaFunctions.Recalculate(SolmeZaFunctions.RecalculationType.All);
                else if (dataContext.ErrorLevel)
                    SolmeZaFunctions.Recalculate(SolmeZaFunctions.RecalculationType.Errors);
                else
                    SolmeZaFunctions.Recalculate(SolmeZaFunctions.RecalculationType.Blanks);
            }
        }

        private void CalculateOptionCounters()
        {
            // Counting runs over the optimised range that RangeHelper builds from the selection,
            // not over every selected cell.
            var optimizedRangeCells = RangeHelper.OptimizeSelectedRange(SolmeZaFunctions.ExcelApplication.Selection).Cells;


            foreach (Range rangeCell in optimizedRangeCells)
            {
                if (rangeCell.HasFormula)
                {
                    ++this.formulas;
                    // A formula cell counts as blank when its displayed text is empty. For
                    // example, a formula that returns "" adds 1 to both formulas and blanks.
                    if (rangeCell.Text.Length == 0)
                        ++this.blanks;
                    if (RangeHelper.CellContainsError(rangeCell))
                        ++this.errors;
                }
            }
        }
    }
}
