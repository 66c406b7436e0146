using SeoToolsUI.TaskPaneWizard.Parameters.Numeric;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Numeric
{
    public class NumericUpDownParameterController : ParameterController<NumericUpDownParameter, UINumericUpDownParameterModel>
    {
        public NumericUpDownParameterController(NumericUpDownParameter parameter) : base(parameter)
        {
        }

        protected override UINumericUpDownParameterModel CreateModel() => new();

        /// <summary>
        /// Base setup runs first, then value, bounds and step are pushed to the model.
        /// </summary>
        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            this.Model.Value = this.Parameter.Value;
            this.Model.Minimum = this.Parameter.Minimum;
            this.Model.Maximum = this.Parameter.Maximum;
            this.Model.Increment = this.Parameter.Increment;
        }

        /// <summary>
        /// Only Value is written back; bounds and step never return from the model.
        /// </summary>
        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(UINumericUpDownParameterModel.Value)) this.Parameter.Value = this.Model.Value;
        }
    }
}
