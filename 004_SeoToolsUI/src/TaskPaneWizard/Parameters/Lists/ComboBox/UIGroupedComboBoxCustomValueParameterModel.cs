namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// A grouped combo box with a text box for CustomValue, used when the custom choice is
    /// selected.
    /// </summary>
    public class UIGroupedComboBoxCustomValueParameterModel : UIListParameterModel<UIGroupedComboBoxCustomValueParameterItem>
    {
        private string _customValue;

        public string CustomValue { get { return _customValue; } set { Set(ref _customValue, value); } }
    }
}
