using SeoToolsUI.TaskPaneWizard.Parameters.Numeric;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Numeric
{
    /// <summary>
    /// Keeps the decimal spinner model in step with its parameter.
    /// </summary>
    public class CustomNumericUpDownParameterController : ParameterController<CustomNumericUpDownParameter, UICustomNumericUpDownParameterModel>
    {
        public CustomNumericUpDownParameterController(CustomNumericUpDownParameter parameter) : base(parameter)
        {
        }

        protected override UICustomNumericUpDownParameterModel CreateModel() => new();

        /// <summary>
        /// Bounds, step and format are copied one way only; just Value flows back from the model.
        /// </summary>
        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            this.Model.Value = this.Parameter.Value;
            this.Model.Minimum = this.Parameter.Minimum;
            this.Model.Maximum = this.Parameter.Maximum;
            this.Model.Increment = this.Parameter.Increment;
            this.Model.Format = this.Parameter.Format;
        }

        /// <summary>
        /// Changes to any other model property are ignored.
        /// </summary>
        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(UICustomNumericUpDownParameterModel.Value)) this.Parameter.Value = this.Model.Value;
        }
    }
}
