/*
 * Binds one parameter to one on-screen model. The model is built lazily on first access, filled
 * from the parameter, and only then subscribed, so each later model property change goes to the
 * subclass, which copies it back into the parameter. SyncModel repeats the fill from parameter to
 * model.
 */
using System;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    public abstract class ParameterController<TParameter, TModel> : IParameterController
        where TParameter : IParameter
        where TModel : UIParameterModel
    {
        private TModel _model;
        protected abstract TModel CreateModel();
        protected abstract void OnModelPropertyChanged(string property);
        protected TParameter Parameter { get; }
        protected TModel Model
        {
            get
            {
                if (_model == null)
                {
                    // SetModelFromParameter reads Model again, but it does not re-enter creation
                    // because _model is already assigned at this point.
                    _model = CreateModel();
                    SetModelFromParameter();
                    // Subscribing after the first fill keeps the initial copy from being echoed
                    // back into the parameter.
                    _model.PropertyChanged += (s, e) => OnModelPropertyChanged(e.PropertyName);
                }
                return _model;
            }
        }

        protected ParameterController(TParameter parameter)
        {
            Parameter = parameter;
        }

        public void SyncModel()
        {
            SetModelFromParameter();
        }

        protected virtual void SetModelFromParameter()
        {
            Model.Title = Parameter.Title;
            Model.HasHelpLink = !string.IsNullOrEmpty(Parameter.HelpUrl) || !string.IsNullOrEmpty(Parameter.HelpTooltip);
            // HelpUrl must be an absolute URI string, since the Uri constructor throws on anything
            // else; an empty HelpUrl gives a link without a target.
            Model.HelpLink = new UILinkViewModel(Parameter.HelpTooltip,
                !string.IsNullOrEmpty(Parameter.HelpUrl) ? new Uri(Parameter.HelpUrl) : null,
                new DelegateCommand(url => OpenHelpLink((Uri)url)));
            Model.Required = Parameter.Required;
        }

        private void OpenHelpLink(Uri url)
        {
            if (url != null) SeoToolsUtils.OpenWebpage(url.OriginalString);
        }

        UIParameterModel IParameterController.Model => Model;
    }
}
