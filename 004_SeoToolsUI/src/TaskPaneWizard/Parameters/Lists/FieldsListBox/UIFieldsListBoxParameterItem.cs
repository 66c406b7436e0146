namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    /// <summary>
    /// A checkable field with its help text.
    /// </summary>
    public class UIFieldsListBoxParameterItem : UIListParameterItem
    {
        private bool _isSelected;

        public string HelpText { get; set; }
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
    }
}
