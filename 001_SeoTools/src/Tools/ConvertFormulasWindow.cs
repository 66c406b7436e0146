/*
 * Shows a modal dialog for turning formulas into values and, when it is accepted, converts either
 * the selection or the whole sheet; cancelling changes nothing.
 */
using SeoToolsUI.Helpers;
using SeoToolsUI.ViewModels;
using System.Windows;
using SeoToolsUI.Views;
using SeoTools.UI.WPF.Controllers;

namespace SeoTools.Tools
{
    public class ConvertFormulasWindow
    {
        public ConvertFormulasWindow()
        {
            OpenConvertFormulasWindow();
        }

        private void OpenConvertFormulasWindow()
        {
            var UI = new UIConvertFormulasModel();

            var window = new UIConvertFormulasWindow(UI);

            WindowFactory.SetupWindow(window);

            if (window.ShowDialog() == true)
            {
                // Any choice other than the range option converts the entire sheet.
                if (UI.RangeLevel)
                {
                    SeoToolsFunctions.ConvertToValuesInSelection();
                }
                else
                {
                    SeoToolsFunctions.ConvertToValuesInSheet();
                }
            }
        }
    }
}
