namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Parameterless check, so readiness comes from state the implementation already holds.
    /// </summary>
    public delegate bool IsReadyDelegate();
}
