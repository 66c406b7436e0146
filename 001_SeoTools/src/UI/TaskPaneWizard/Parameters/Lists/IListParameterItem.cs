namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists
{
    /// <summary>
    /// Both members are get-only; items are read, not edited, through this interface.
    /// </summary>
    public interface IListParameterItem
    {
        string Identifier { get; }
        string Title { get; }
    }
}
