namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// A choice listed under the heading Group.
    /// </summary>
    public class UIGroupedComboBoxParameterItem : UIListParameterItem
    {
        public string Group { get; set; }
    }
}
