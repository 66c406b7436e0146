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
            // A click raises OnSelect with the parameter as sender. With no handler the click does
            // nothing.
            return new UIButtonParameterModel(new DelegateCommand(o => Parameter.OnSelect?.Invoke(Parameter, new EventArgs()), null));
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            // The label depends only on whether Value is null.
            Model.Text = (Parameter.Value == null) ? "Обзор" : "Файл выбран";
        }

        /// <summary>
        /// Model changes never reach the parameter.
        /// </summary>
        protected override void OnModelPropertyChanged(string property)
        {
        }
    }
}
