namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// Convert formulas to values in the selection (RangeLevel) or, when false, in the whole sheet.
    /// </summary>
    public class UIConvertFormulasModel
    {
        public bool RangeLevel { get; set; } = true;
    }
}
