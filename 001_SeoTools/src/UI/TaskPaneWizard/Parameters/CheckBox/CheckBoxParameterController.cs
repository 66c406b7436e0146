using SeoToolsUI.TaskPaneWizard.Parameters.CheckBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.CheckBox
{
    /// <summary>
    /// Keeps the checkbox model and the boolean parameter in step in both directions.
    /// </summary>
    public class CheckBoxParameterController : ParameterController<CheckBoxParameter, UICheckBoxParameterModel>
    {
        public CheckBoxParameterController(CheckBoxParameter parameter) : base(parameter)
        {
        }

        protected override UICheckBoxParameterModel CreateModel() => new();

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            this.Model.IsChecked = this.Parameter.Value;
        }

        /// <summary>
        /// Only IsChecked is copied back; other model property changes leave the parameter
        /// untouched.
        /// </summary>
        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(UICheckBoxParameterModel.IsChecked)) this.Parameter.Value = this.Model.IsChecked;
        }
    }
}
