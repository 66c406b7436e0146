namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// A combo box whose choices are grouped by their Group.
    /// </summary>
    public class UIGroupedComboBoxParameterModel : UIListParameterModel<UIGroupedComboBoxParameterItem>
    {
    }
}
