namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// What a wizard inserts: the formula, or the values it gives.
    /// </summary>
    public enum UIOutputMode
    {
        Formula,
        Values
    }
}
