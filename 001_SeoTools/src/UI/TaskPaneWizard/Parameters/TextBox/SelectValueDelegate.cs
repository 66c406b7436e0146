namespace SeoTools.UI.TaskPaneWizard.Parameters.TextBox
{
    /// <summary>
    /// Takes no arguments, so any context must be captured when the callback is built.
    /// </summary>
    public delegate string SelectValueDelegate();
}
