namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// A grouped choice; IsCustom marks the choice that takes a typed CustomValue.
    /// </summary>
    public class UIGroupedComboBoxCustomValueParameterItem : UIListParameterItem
    {
        public string Group { get; set; }
        public bool IsCustom { get; set; }
    }
}
