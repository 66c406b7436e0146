namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// Grouped list without a custom entry. All behaviour comes from ListParameter.
    /// </summary>
    public class GroupedComboBoxParameter : ListParameter<IGroupedComboBoxParameterItem>
    {
    }
}
