namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Inverse of GetFormulaDelegate: parses the formula back into values plus both flags.
    /// </summary>
    public delegate object[] ReadFormulaDelegate(string formula, out bool dump, out bool transpose);
}
