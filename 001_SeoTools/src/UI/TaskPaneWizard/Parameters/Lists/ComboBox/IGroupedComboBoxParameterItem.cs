namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public interface IGroupedComboBoxParameterItem : IListParameterItem
    {
        /// <summary>
        /// Name of the group the combo box lists this item under.
        /// </summary>
        string Group { get; }
    }
}
