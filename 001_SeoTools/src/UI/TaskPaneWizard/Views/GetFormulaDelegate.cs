namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Both flags shape the formula; ReadFormulaDelegate hands them back as out parameters.
    /// </summary>
    public delegate string GetFormulaDelegate(bool dump, bool transpose);
}
