/*
 * Shows a modal dialog that reports how many formula cells the current selection holds, how many
 * of them display nothing and how many hold errors, then runs the chosen recalculation. The
 * constructor does all the work: it counts first so the labels carry the numbers, and it
 * recalculates only if the dialog returns true.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.VisualBasic;
using SeoToolsUI.Helpers;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using SeoTools.Utils;
using SeoTools.UI.WPF.Controllers;

namespace SeoTools.Tools
{
    public class RecalculateWindow
    {
        /// <summary>
        /// Filled once per instance by CalculateOptionCounters; they start at zero and are never
        /// reset.
        /// </summary>
        private long formulas;
        private long errors;
        private long blanks;

        public RecalculateWindow()
        {
           OpenRecalculateWindow();
        }

        void OpenRecalculateWindow()
        {
            var UI = new UIRecalculateModel();

            CalculateOptionCounters();

            UI.Formulas = $"All cells ({formulas})";
            UI.Errors = $"Errors ({errors})";
            UI.Blanks = $"Blanks ({blanks})";

            var window = new UIRecalculateWindow(UI);

            WindowFactory.SetupWindow(window);

            if (window.ShowDialog() == true)
            {
                if(UI.AllLevel)
                {
                    SeoToolsFunctions.Recalculate(SeoToolsFunctions.RecalculationType.All);
                }
                else if(UI.ErrorLevel)
                {
                    SeoToolsFunctions.Recalculate(SeoToolsFunctions.RecalculationType.Errors);
                }
                else
                {
                    // Any accepted choice that is neither all cells nor errors falls through to
                    // blanks.
                    SeoToolsFunctions.Recalculate(SeoToolsFunctions.RecalculationType.Blanks);
                }
            }
        }

        void CalculateOptionCounters()
        {
            var rng = RangeHelper.OptimizeSelectedRange((Range)SeoToolsFunctions.ExcelApplication.Selection);

            foreach (Range cell in rng.Cells)
            {
                // Only formula cells are counted, so "All cells" in the label means all formula
                // cells; a formula counts as blank when its displayed text is empty.
                if (cell.HasFormula)
                {
                    formulas++;

                    if (cell.Text.Length == 0)
                    {
                        blanks++;
                    }

                    if (RangeHelper.CellContainsError(cell))
                    {
                        errors++;
                    }
                }
            }
        }
    }
}
