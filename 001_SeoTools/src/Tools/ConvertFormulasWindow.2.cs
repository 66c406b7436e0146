using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;


namespace SeoTools.Tools
{
    /// <summary>
    /// Constructing this opens the modal dialog at once; conversion runs after it closes.
    /// </summary>
    public class ConvertFormulasWindow
    {
        public ConvertFormulasWindow()
        {
            SetValues();
        }

        private void SetValues()
        {
            var converterModel = new UIConvertFormulasModel();
            var converter = new UIConvertFormulasWindow(converterModel);
            WindowFactory.PrepareOwnedWindow(converter);
            var result = converter.ShowDialog();

            // A null or false result means the dialog was cancelled, so no cells change.
            if ((result != null) && (result.Value))
            {
                // RangeLevel limits conversion to the selection; otherwise the whole sheet is
                // converted.
                if (converterModel.RangeLevel)
                    SeoToolsFunctions.ConvertToValuesInSelection();
                else
                    SeoToolsFunctions.ConvertToValuesInSheet();
            }
        }

    
    }
}
