/*
 * Drives a single date input with one of two models, a nullable one or a plain one, chosen once
 * from the parameter's Nullable flag when the controller is built. Both get the same title, help
 * link and required flag, and a change to the chosen model's Value is copied into the parameter.
 * SyncModel copies the parameter back into the chosen model.
 */
using System;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;
using SeoToolsUI.TaskPaneWizard.Parameters.Date;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateParameterController : IParameterController
    {
        private readonly UIDateParameterModel _model;
        private readonly UINullableDateParameterModel _nullableModel;

        protected DateParameter Parameter { get; }

        public DateParameterController(DateParameter parameter)
        {
            Parameter = parameter;
            // Only the model matching Nullable is created and the other field stays null, so
            // Nullable must not change for the life of the controller.
            if (Parameter.Nullable)
            {
                // The value is set before subscribing, so this first fill is not copied back.
                _nullableModel = new UINullableDateParameterModel {Value = Parameter.Value};
                SetModelCommonProperties(_nullableModel);
                _nullableModel.PropertyChanged += (s, e) => OnModelPropertyChanged(e.PropertyName);
            }
            else
            {
                _model = new UIDateParameterModel {Value = Parameter.Value};
                SetModelCommonProperties(_model);
                _model.PropertyChanged += (s, e) => OnModelPropertyChanged(e.PropertyName);
            }
        }

        public void SyncModel()
        {
            if (Parameter.Nullable)
            {
                SetModelCommonProperties(_nullableModel);
                _nullableModel.Value = Parameter.Value;
            }
            else
            {
                SetModelCommonProperties(_model);
                _model.Value = Parameter.Value;
            }
        }

        private void SetModelCommonProperties(UIParameterModel model)
        {
            model.Title = Parameter.Title;
            model.HasHelpLink = !string.IsNullOrEmpty(Parameter.HelpUrl) || !string.IsNullOrEmpty(Parameter.HelpTooltip);
            // HelpUrl must be an absolute URI, since the Uri constructor throws otherwise.
            model.HelpLink = new UILinkViewModel(Parameter.HelpTooltip,
                (!string.IsNullOrEmpty(Parameter.HelpUrl)) ? new Uri(Parameter.HelpUrl) : null,
                new DelegateCommand(url => OpenHelpLink((Uri) url)));
            model.Required = Parameter.Required;
        }

        private void OnModelPropertyChanged(string property)
        {
            if (Parameter.Nullable && property == nameof(_nullableModel.Value))
            {
                // The parameter cannot hold null, so clearing a nullable date stores
                // DateTime.MinValue, which SaveConfig then writes as "0001-01-01".
                Parameter.Value = _nullableModel.Value ?? DateTime.MinValue;
            }
            else if (!Parameter.Nullable && property == nameof(_model.Value))
            {
                Parameter.Value = _model.Value;
            }
        }

        private void OpenHelpLink(Uri url)
        {
            if (url != null) SeoToolsUtils.OpenWebpage(url.OriginalString);
        }

        UIParameterModel IParameterController.Model => Parameter.Nullable ? (UIParameterModel)_nullableModel : _model;
    }
}
