/*
 * Shows a button input whose click raises the parameter's OnSelect handler with the parameter as
 * sender. The button text is "..." while the parameter has no value and "*" once it has one.
 */
using System;
using SeoToolsUI.MVVM;
using SeoToolsUI.TaskPaneWizard.Parameters.Button;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Button
{
    public class ButtonParameterController : ParameterController<ButtonParameter, UIButtonParameterModel>
    {
        public ButtonParameterController(ButtonParameter parameter) : base(parameter)
        {
        }

        protected override UIButtonParameterModel CreateModel()
        {
            return new UIButtonParameterModel(new DelegateCommand(_ =>
                {
                    Parameter.OnSelect?.Invoke(Parameter, new EventArgs());
                }));
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            // The text is recomputed only when the model is filled, so a value set by OnSelect
            // shows after SyncModel.
            Model.Text = Parameter.Value == null ? "..." : "*";
        }

        protected override void OnModelPropertyChanged(string property)
        {
        }
    }
}
