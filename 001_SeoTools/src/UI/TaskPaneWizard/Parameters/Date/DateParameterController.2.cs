namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// Binds one DateParameter to a UI model. Parameter.Nullable decides at construction which
    /// model is used. Only one of the two model fields is ever assigned and the other stays null,
    /// so Nullable must not change afterwards or SyncModel and Model would use a null field.
    /// </summary>
    public class DateParameterController : IParameterController
    {
        private readonly SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel dateModel;
        private readonly SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel nullableDateModel;
        private readonly DateParameter parameter;
        protected DateParameter Parameter
        {
            get { return parameter; }
        }
        public DateParameterController(DateParameter parameter)
        {
            this.parameter = parameter;
            if (this.Parameter.Nullable)
            {
                SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel nullableModel = CreateNullableDateModel();
                // The nullable model is seeded from a non-nullable Value, so it always starts with
                // a date rather than empty.
                SetNullableModelValue(nullableModel, new System.Nullable<System.DateTime>(this.Parameter.Value));
                nullableDateModel = nullableModel;
                ApplyCommonProperties(nullableDateModel);
                // The handler is attached only after the first value is set, so that initial
                // assignment is never written back into the parameter.
                SubscribePropertyChanged(nullableDateModel, new System.ComponentModel.PropertyChangedEventHandler(OnNullableModelPropertyChanged));
                return;
            }
            SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel model = CreateDateModel();
            SetDateModelValue(model, this.Parameter.Value);
            dateModel = model;
            ApplyCommonProperties(dateModel);
            SubscribePropertyChanged(dateModel, new System.ComponentModel.PropertyChangedEventHandler(OnDateModelPropertyChanged));
        }
        /// <summary>
        /// Pushes the parameter's current state back into the model. Title, help link and required
        /// flag are rebuilt on every call, so each call creates a new link view model and command.
        /// </summary>
        public void SyncModel()
        {
            if (this.Parameter.Nullable)
            {
                ApplyCommonProperties(nullableDateModel);
                SetNullableModelValue(nullableDateModel, new System.Nullable<System.DateTime>(this.Parameter.Value));
                return;
            }
            ApplyCommonProperties(dateModel);
            SetDateModelValue(dateModel, this.Parameter.Value);
        }
        private void ApplyCommonProperties(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model)
        {
            SetModelTitle(model, this.Parameter.Title);
            // The link is shown when either a URL or a tooltip is present. With only a tooltip,
            // the link carries a null URI.
            SetHasHelpLink(model, !IsEmpty(this.Parameter.HelpUrl) || !IsEmpty(this.Parameter.HelpTooltip));
            // new Uri(string) throws UriFormatException for a relative or malformed string, so a
            // non-empty HelpUrl must be an absolute URI.
            SetHelpLink(model, CreateLinkViewModel(this.Parameter.HelpTooltip, !IsEmpty(this.Parameter.HelpUrl) ? ToUri(this.Parameter.HelpUrl) : null, CreateHelpCommand(new System.Action<object>(OnHelpLinkExecuted), null)));
            SetRequired(model, this.Parameter.Required);
        }
        /// <summary>
        /// Copies the model's value into the parameter only for the one matching property name.
        /// Every other property change is ignored.
        /// </summary>
        private void OnModelPropertyChanged(string propertyName)
        {
            if (!this.Parameter.Nullable)
            {
                if (StringEquals(propertyName, Module1.ade<string>(3537644312u)))
                {
                    this.Parameter.Value = GetDateValue(dateModel);
                }
                return;
            }

            if (StringEquals(propertyName, Module1.adh<string>(228415511u)))
            {
                DateParameter dateParameter = this.Parameter;
                System.Nullable<System.DateTime> value;
                value = GetNullableValue(nullableDateModel);
                // A cleared picker (null) is stored as DateTime.MinValue, because the parameter's
                // Value cannot hold null.
                dateParameter.Value = value.HasValue ? value.GetValueOrDefault() : System.DateTime.MinValue;
            }
        }
        private void OpenHelpUrl(System.Uri uri)
        {
            // A link built without a URL passes null here, and then nothing is opened.
            if (UriNotEqual(uri, null))
            {
                SeoToolsUtils.eaz(GetOriginalString(uri));
            }
        }
        SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel IParameterController.Model
        {
            get
            {
                if (!this.Parameter.Nullable)
                {
                    return dateModel;
                }
                return nullableDateModel;
            }
        }
        private void OnNullableModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            OnModelPropertyChanged(GetPropertyName(args));
        }
        private void OnDateModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            OnModelPropertyChanged(GetPropertyName(args));
        }
        /// <summary>
        /// The command argument must be a Uri or null. Any other type throws InvalidCastException
        /// at the cast.
        /// </summary>
        private void OnHelpLinkExecuted(object argument)
        {
            OpenHelpUrl((System.Uri)argument);
        }
        internal static SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel CreateNullableDateModel()
        {
            return new SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel();
        }
        internal static void SetNullableModelValue(SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel model, System.Nullable<System.DateTime> value)
        {
            model.Value = value;
        }
        internal static void SubscribePropertyChanged(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model, System.ComponentModel.PropertyChangedEventHandler handler)
        {
            model.PropertyChanged += handler;
        }
        internal static SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel CreateDateModel()
        {
            return new SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel();
        }
        internal static void SetDateModelValue(SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel model, System.DateTime value)
        {
            model.Value = value;
        }
        internal static void SetModelTitle(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model, string title)
        {
            model.Title = title;
        }
        internal static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
        internal static void SetHasHelpLink(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model, bool hasHelpLink)
        {
            model.HasHelpLink = hasHelpLink;
        }
        internal static System.Uri ToUri(string url)
        {
            return new System.Uri(url);
        }
        internal static SeoToolsUI.MVVM.DelegateCommand CreateHelpCommand(System.Action<object> execute, System.Func<object, bool> canExecute)
        {
            return new SeoToolsUI.MVVM.DelegateCommand(execute, canExecute);
        }
        internal static SeoToolsUI.Shared.UILinkViewModel CreateLinkViewModel(string text, System.Uri uri, System.Windows.Input.ICommand command)
        {
            return new SeoToolsUI.Shared.UILinkViewModel(text, uri, command);
        }
        internal static void SetHelpLink(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model, SeoToolsUI.Shared.UILinkViewModel link)
        {
            model.HelpLink = link;
        }
        internal static void SetRequired(SeoToolsUI.TaskPaneWizard.Parameters.UIParameterModel model, bool required)
        {
            model.Required = required;
        }
        internal static bool StringEquals(string left, string right)
        {
            return left == right;
        }
        internal static System.Nullable<System.DateTime> GetNullableValue(SeoToolsUI.TaskPaneWizard.Parameters.Date.UINullableDateParameterModel model)
        {
            return model.Value;
        }
        internal static System.DateTime GetDateValue(SeoToolsUI.TaskPaneWizard.Parameters.Date.UIDateParameterModel model)
        {
            return model.Value;
        }
        internal static bool UriNotEqual(System.Uri left, System.Uri right)
        {
            return left != right;
        }
        internal static string GetOriginalString(System.Uri uri)
        {
            return uri.OriginalString;
        }
        internal static string GetPropertyName(System.ComponentModel.PropertyChangedEventArgs args)
        {
            return args.PropertyName;
        }
    }
}
