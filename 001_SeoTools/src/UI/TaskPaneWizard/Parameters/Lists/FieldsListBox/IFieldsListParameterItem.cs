namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public interface IFieldsListParameterItem : IListParameterItem
    {
        /// <summary>
        /// Help text carried per field, in addition to its title.
        /// </summary>
        string HelpText { get; }
    }
}
