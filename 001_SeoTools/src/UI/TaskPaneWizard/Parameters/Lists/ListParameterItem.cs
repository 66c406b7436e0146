namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists
{
    /// <summary>
    /// Identifier is what gets saved and matched; Title is only shown.
    /// </summary>
    public class ListParameterItem : IListParameterItem
    {
        public string Identifier { get; set; }

        public string Title { get; set; }
    }
}
