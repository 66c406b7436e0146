using SeoToolsUI.TaskPaneWizard.Parameters;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using System;

namespace SeoTools.UI.TaskPaneWizard.Parameters
{
    /// <summary>
    /// Base abstract class providing base functionality for controller classes working with Parameter and Model (view model) classes.
    /// </summary>
    /// <typeparam name="TParameter">The type of the parameter being controlled.</typeparam>
    /// <typeparam name="TModel">The type of the model being controlled.</typeparam>
    public abstract class ParameterController<TParameter, TModel> : IParameterController 
        where TParameter : IParameter 
        where TModel : UIParameterModel
    {
        #region Private Data

        private TModel _model;

        private readonly TParameter _parameter;

        #endregion

        #region Protected Properties

        protected TParameter Parameter { get { return _parameter; } }

        /// <summary>
        /// The model is assigned before SetModelFromParameter runs, because that method reads Model
        /// again and would otherwise recurse. The handler is attached afterwards, so the initial
        /// copy does not echo back into the parameter.
        /// </summary>
        protected TModel Model
        {
            get
            {
                if (_model == null)
                {
                    _model = CreateModel();
                    SetModelFromParameter();
                    _model.PropertyChanged += (sender, e) => OnModelPropertyChanged(e.PropertyName);
                }
                return _model;
            }
        }

        #endregion

        #region Constructors

        protected ParameterController(TParameter parameter)
        {
            _parameter = parameter;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Pushes parameter state into the model again. Assignments made here raise
        /// PropertyChanged, so OnModelPropertyChanged runs for them.
        /// </summary>
        public void SyncModel()
        {
            SetModelFromParameter();
        }

        #endregion

        #region Protected Virtual/Abstract Functions

        /// <summary>
        /// Sets the model's properties to match those of the parameter. This should be overriden in derived classes
        /// </summary>
        protected virtual void SetModelFromParameter()
        {
            Model.Title = Parameter.Title;
            // True when either the URL or the tooltip is set, so a tooltip without a URL still
            // shows the link.
            Model.HasHelpLink = !string.IsNullOrEmpty(Parameter.HelpUrl) || !string.IsNullOrEmpty(Parameter.HelpTooltip);
            // new Uri throws for a relative or malformed HelpUrl.
            Model.HelpLink = new UILinkViewModel(Parameter.HelpTooltip, !string.IsNullOrEmpty(Parameter.HelpUrl) ? new Uri(Parameter.HelpUrl) : null, new DelegateCommand(ExecuteOpenHelpLink, null));
            Model.Required = Parameter.Required;
        }

        private void ExecuteOpenHelpLink(object obj)
        {
            // Any argument that is not a Uri, including null, is ignored.
            var url = obj as Uri;
            if (url is object)
            {
                SeoToolsUtils.OpenUrl(url.OriginalString);
            }
        }

        /// <summary>
        /// Creates a new model associated with this controller's parameter.
        /// </summary>
        protected abstract TModel CreateModel();

        /// <summary>
        /// Called when a change is made in the model's data. Update the model's parameter accordingly.
        /// </summary>
        /// <param name="property">The name of the property that was changed in the view model.</param>
        protected abstract void OnModelPropertyChanged(string property);

        #endregion

        #region IParameterController Interface

        UIParameterModel IParameterController.Model => Model;

        #endregion
    }
}
