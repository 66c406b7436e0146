namespace SeoToolsUI.TaskPaneWizard.Parameters.CheckBox
{
    public class UICheckBoxParameterModel : UIParameterModel
    {
        private bool _isChecked;

        public bool IsChecked { get { return _isChecked; } set { Set(ref _isChecked, value); } }
    }
}
