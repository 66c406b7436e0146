/*
 * Drives a wizard side panel by wrapping a TaskPaneWizard in a bindable UITaskPaneWizardModel and
 * a view, and turning the model's commands into wizard calls. Show(initialView) must run first: it
 * sets the initial view, initialises the wizard, then builds icon, registration and authentication
 * state. Once the wizard is signed in, OnLoggedIn creates one controller per wizard view and two
 * two-way maps linking views, controllers and view models. Model edits flow into the wizard
 * through ModelOnPropertyChanged. Every change of current view ends in SyncModelToCurrentView,
 * which pushes wizard state back into the model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SeoTools.Connectors;
using SeoTools.Connectors.Wizard;
using SeoTools.Connectors.Wizard.UI;
using SeoTools.Networking;
using SeoTools.Store;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.TaskPane;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard;
using SeoToolsUI.TaskPaneWizard.Components;
using SeoToolsUI.ViewModels;

namespace SeoTools.UI.TaskPaneWizard
{
    public class TaskPaneWizardController : TaskPaneController
    {
        private readonly IParameterControllerFactory _parameterFactory;
        private readonly TaskPaneWizardConfigurationStorage _storage;
        /// <summary>
        /// Name last entered in the save prompt, offered as the default next time; null until the
        /// first successful save.
        /// </summary>
        private string _lastConfigName;

        /// <summary>
        /// A fresh repository keyed by the wizard title is built every time OpenManager runs.
        /// </summary>
        private WizardConnectorRepository _wizardConnectorRepository;
        protected UITaskPaneWizardView View { get; }
        protected UITaskPaneWizardModel Model { get; }

        protected TaskPaneWizard Wizard { get; }
        /// <summary>
        /// Null until OnLoggedIn runs with an authenticated wizard and rebuilt on each successful
        /// login; SyncModelToCurrentView and OnCurrentViewChanged index it, so they need a login
        /// first.
        /// </summary>
        protected WizardViewControllerMap WizardViewsMap { get; private set; }
        protected WizardViewModelControllerMap WizardViewModelsMap { get; private set; }

        /// <summary>
        /// All three arguments are required and throw ArgumentNullException when null. The model's
        /// commands are bound once here and only reach the wizard when invoked.
        /// </summary>
        public TaskPaneWizardController(TaskPaneWizard wizard, IParameterControllerFactory parameterFactory,
            TaskPaneWizardConfigurationStorage storage)
        {
            Wizard = wizard ?? throw new ArgumentNullException(nameof(wizard));
            _parameterFactory = parameterFactory ?? throw new ArgumentNullException(nameof(parameterFactory));
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));

            Model = new UITaskPaneWizardModel(
                new DelegateCommand(
                    async _ =>
                    {
                        await OpenManager();
                    }),
                new UILinkViewModel(
                    "Learn more on our website",
                    new Uri("https://product.example/manage-connectors/"),
                    new DelegateCommand(url => { OpenUrl((Uri) url); })),
                new DelegateCommand(_ => { Save(); }),
                new DelegateCommand(_ => { Load(); }),
                new DelegateCommand(_ => { Reset(); }),
                new DelegateCommand(_ => { Read(); }),
                new DelegateCommand(_ => { Insert(); })
            );
            // Current view, output mode, dump and transpose edits on the model are pushed into the
            // wizard through this handler.
            Model.PropertyChanged += ModelOnPropertyChanged;

            // On a view switch, the shared pane registry gets the old and new view identifiers,
            // the new view model and this controller.
            Model.CurrentWizardViewChanged +=
                (sender, args) => ActiveTaskPaneViews.ManageTaskPaneView(args.OldViewIdentifier,
                    args.NewViewIdentifier, Model.CurrentWizardViewModel, this);


            // Created once and returned by GetView; it binds to Model.
            View = new UITaskPaneWizardView {DataContext = Model};
        }

        /// <summary>
        /// Passes a null initial view, so the wizard picks its own starting view.
        /// </summary>
        public override void Show()
        {
            Show(null);
        }

        /// <summary>
        /// Order matters: the initial view is set before Wizard.Init, and Init reads the wizard's
        /// icon, login state and views before the base class shows the pane.
        /// </summary>
        public virtual void Show(string initialView)
        {
            Wizard.InitialViewName = initialView;
            Wizard.Init();
            Init();

            base.Show();
        }


        /// <summary>
        /// Downloads the icon synchronously and sets it as the model's custom icon. With proxy mode
        /// None the request uses a proxy object with default credentials, otherwise the configured
        /// server with its username and password; it times out after 30 seconds.
        /// </summary>
        private void SetLoginImage(string loginButtonUrl)
        {
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(loginButtonUrl);
            request.Method = "GET";
            UIProxyModel proxy = SeoToolsSettings.Instance.StoreProxy;
            WebProxy webProxy = proxy.Mode == UIProxyModel.ProxyMode.None
                ? new WebProxy
                {
                    UseDefaultCredentials = true
                }
                : new WebProxy(proxy.Server)
                {
                    Credentials = new NetworkCredential(proxy.Username, proxy.Password)
                };

            request.Proxy = webProxy;
            request.Timeout = 30000;
            using (Stream stream = request.GetResponse().GetResponseStream())
            {
                using (BinaryReader binaryReader = new BinaryReader(stream))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // Copies the body 100 bytes at a time until Read returns 0, giving a
                        // seekable in-memory stream to decode from.
                        int count = 100;
                        byte[] buffer = new byte[count];
                        int currentRead = binaryReader.Read(buffer, 0, count);
                        while (currentRead > 0)
                        {
                            memoryStream.Write(buffer, 0, currentRead);
                            currentRead = binaryReader.Read(buffer, 0, count);
                        }

                        memoryStream.Seek(0, SeekOrigin.Begin);
                        memoryStream.Position = 0;
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad makes the bitmap read the whole stream during EndInit, so the
                        // image stays usable after the using blocks dispose the memory stream.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        image.UriSource = null;
                        image.StreamSource = memoryStream;
                        image.EndInit();
                        Model.CustomIconId = image;
                    }
                }
            }
        }

        /// <summary>
        /// Builds per-show state and ends by calling OnLoggedIn or OnLoggedOut, so views and
        /// commands are set up here when no sign-in is needed.
        /// </summary>
        protected void Init()
        {
            // The wizard with identifier GoogleAnalyticsWizard always uses a fixed login image;
            // others use their own CustomIconId, which may be empty.
            string customIcon = Wizard.Identifier == "GoogleAnalyticsWizard"
                ? "https://product.example/logins/google.png"
                : Wizard.CustomIconId;

            // The icon is shown only for a non-empty address whose URL check returns 200;
            // otherwise SetLoginImage is never called.
            Model.IsCustomIcon = !string.IsNullOrEmpty(customIcon) &&
                                 HttpUtils.IsValidUrl(customIcon) == 200;

            if (Model.IsCustomIcon)
                SetLoginImage(customIcon);

            // HasUpdates is a comma-separated list of wizard identifiers. With "A,B", wizard B
            // gets "Visible" and wizard C gets "Collapsed"; these are visibility strings for
            // binding.
            Model.HasUpdate = string.IsNullOrEmpty(SeoTools.Connectors.Suite.HasUpdates)
                ? "Collapsed"
                : SeoTools.Connectors.Suite.HasUpdates.Split(',').Contains(Wizard.Identifier) ? "Visible" : "Collapsed";

            Model.Registration = new UIRegistrationModel(
                    new DelegateCommand(_ => { PurchasePro(); })
                );
            // The check writes into Model.Registration, so the registration model must exist
            // first.
            CheckRegistration();

            // Wizards without service login get null login and logout commands. Sign-in is
            // required only for service-login wizards that aren't authenticated yet.
            Model.Authentication = new UIAuthenticationModel
                (Wizard.IsServiceLogin ? new DelegateCommand(async _ => { await Login(); }) : null,
                    Wizard.IsServiceLogin ? new DelegateCommand(_ => { Logout(); }) : null)
                {IsAuthenticationRequired = Wizard.IsServiceLogin && !Wizard.IsAuthenticated};
            if (!Model.Authentication.IsAuthenticationRequired)
                OnLoggedIn();
            else
                OnLoggedOut();
        }

        /// <summary>
        /// Shows a wait cursor and a busy flag during the wizard login. A CancelledException is
        /// swallowed and leaves the pane signed out, while other exceptions propagate. The finally
        /// block always clears the flag and the cursor.
        /// </summary>
        private async Task Login()
        {
            var cancelToken = new CancellationTokenSource();
            Mouse.OverrideCursor = Cursors.Wait;
            Model.Authentication.IsAuthenticating = true;
            try
            {
                await Wizard.Login(cancelToken);
                OnLoggedIn();
            }
            catch (CancelledException)
            {
            }
            finally
            {
                Model.Authentication.IsAuthenticating = false;
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Returns at once if the wizard isn't authenticated. It then shows the signed-in commands
        /// and builds the maps in two steps, wizard view to controller and controller to view
        /// model, so a selected view model can be traced back to its wizard view.
        /// </summary>
        protected virtual void OnLoggedIn()
        {
            if (!Wizard.IsAuthenticated)
                return;

            Model.Commands =
                new ObservableCollection<UICommandModel>(Wizard.SignedInCommands.Select(WizardCommandToModel));

            WizardViewsMap = new WizardViewControllerMap(
                Wizard.Views.ToMap(
                    view => new TaskPaneWizardViewController(Wizard, view, _parameterFactory)
                ));

            WizardViewModelsMap = new WizardViewModelControllerMap(
                WizardViewsMap.Controllers.ToMap(controller => controller.Model));

            // Each view model gets its wizard view's identifier through the reverse lookup.
            foreach (TaskPaneWizardViewController controller in WizardViewModelsMap.Controllers)
            {
                TaskPaneWizardView taskPaneWizardView = WizardViewsMap.WizardViews[controller];
                controller.Model.ViewIdentifier = taskPaneWizardView.Identifier;
            }

            Model.WizardViews = new ObservableCollection<UIWizardViewModel>(WizardViewModelsMap.Models);
            // Selects the view model of the wizard's current view, then pushes that view's state
            // into the model.
            Model.CurrentWizardViewModel = WizardViewsMap.Controllers[Wizard.CurrentView].Model;
            SyncModelToCurrentView();

            if (Wizard.IsServiceLogin)
                Model.Authentication.UserName = Wizard.AuthenticatedUsername;

            Model.Authentication.IsAuthenticationRequired = false;
            // The grouped style turns on only when views span several groups: groups A, A, B give
            // 2 distinct groups and turn it on.
            if (Wizard.Views != null)
                Model.ApplyGroupedComboboxStyle = Wizard.Views.Select(e => e.Group).Distinct().Count() > 1;
        }

        private void Logout()
        {
            Wizard.Logout();
            OnLoggedOut();
        }

        /// <summary>
        /// Shows the signed-out commands and requires sign-in; view maps from an earlier login are
        /// left in place.
        /// </summary>
        protected virtual void OnLoggedOut()
        {
            Model.Commands = new ObservableCollection<UICommandModel>(Wizard.SignedOutCommands
                .Select(WizardCommandToModel));
            Model.Authentication.IsAuthenticationRequired = true;
        }

        /// <summary>
        /// Opens the connector manager for this wizard. If the wizard's identifier is absent from
        /// the update list, the pane is reloaded. The ribbon badge then gets the number of listed
        /// entries: "A,B" gives "2" and an empty list gives "0".
        /// </summary>
        private async Task OpenManager()
        {
            _wizardConnectorRepository = new WizardConnectorRepository(Wizard.Title);
            var wizardConnectorController = new UIConnectorsController(_wizardConnectorRepository);
            wizardConnectorController.Show();
            if (!(SeoTools.Connectors.Suite.HasUpdates ?? "").Split(',').Contains(Wizard.Identifier))
                ReloadIfConnectorUpdated();

            await Ribbon.UpdateCountImgSuffixOnMainThread(
                !string.IsNullOrEmpty(SeoTools.Connectors.Suite.HasUpdates)
                    ? SeoTools.Connectors.Suite.HasUpdates.Split(',').Count().ToString()
                    : "0");
        }

        /// <summary>
        /// With no views yet, the pane is detached and deleted; otherwise the initial view's pane
        /// is removed from the registry. After re-initialising the connector manager, it reshows
        /// "identifier.view", using the initial view if the suite still has it, else the suite's
        /// first connector.
        /// </summary>
        private void ReloadIfConnectorUpdated()
        {
            if (Model.WizardViews == null)
            {
                DetachAndDelete();
            }
            else
            {
                ActiveTaskPaneViews.RemoveTaskPaneViewByViewIdentifier(Wizard.InitialViewName);
            }

            ConnectorManager.Instance.Value.Init();
            Suite suite = ConnectorManager.Instance.Value
                .GetInitializedSuite(Wizard.Identifier);
            string identifier;
            if (suite.Connectors.Any(e => e.Key == Wizard.InitialViewName))
                identifier = Wizard.Identifier + "." + Wizard.InitialViewName;
            else
                identifier = Wizard.Identifier + "." + suite.Connectors.First().Key;
            TaskPaneWizardManager.Instance.ShowConnector(identifier);
        }

        private void OpenUrl(Uri Url)
        {
            SeoToolsUtils.OpenWebpage(Url.OriginalString);
        }

        /// <summary>
        /// Prompts with the last name used and the names already saved for the current view.
        /// Returns false when the prompt is cancelled (null), and Insert uses that to abort.
        /// </summary>
        private bool Save()
        {
            string[] configurations = _storage.GetConfigurations(Wizard, Wizard.CurrentView);
            UIPromptController form = new UIPromptController("Save configuration", "Save configuration as?",
                _lastConfigName, false, configurations);
            string name = form.Prompt();
            if (name != null)
            {
                _lastConfigName = name;
                _storage.Save(Wizard, Wizard.CurrentView, name);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The dialog can also rename or remove saved entries by index straight through storage.
        /// Only a chosen index loads, after which the model is refreshed from the wizard.
        /// </summary>
        private void Load()
        {
            string[] configurations = _storage.GetConfigurations(Wizard, Wizard.CurrentView);
            var form = new UISelectDialogController("Load configuration", configurations,
                (index, name) => { _storage.Rename(Wizard, Wizard.CurrentView, index, name); },
                (index) => { _storage.Remove(Wizard, Wizard.CurrentView, index); }
            );
            int? index = form.Select();
            if (index.HasValue)
            {
                _storage.Load(Wizard, Wizard.CurrentView, index.Value);
                SyncModelToCurrentView();
            }
        }

        /// <summary>
        /// A reset also switches off saving on insert.
        /// </summary>
        private void Reset()
        {
            Wizard.Reset();
            SyncModelToCurrentView();
            Model.SaveConfiguration = false;
        }

        /// <summary>
        /// Fills the wizard from the active cell's formula, then refreshes the model.
        /// </summary>
        private void Read()
        {
            Wizard.ReadFromCurrentCellFormula();
            SyncModelToCurrentView();
        }

        /// <summary>
        /// Insert passes gates in order: registration, the pane belonging to the active Excel
        /// window, the view's readiness check, then an optional save. Any failed gate returns
        /// without inserting.
        /// </summary>
        private void Insert()
        {
            CheckRegistration();
            if (!Model.Registration.IsRegistered)
                return;

            if (Model.CurrentWizardViewModel.OwnerWindow != SeoToolsFunctions.ActiveExcelHwnd)
            {
                // A pane from another window only brings that workbook forward, and the user must
                // insert again.
                ExcelUtils.AsyncActivateAssociatedWorkbook(Model.CurrentWizardViewModel.OwnerWindow);
                return;
            }

            // IsReady is optional; a null delegate counts as ready because null == false is false.
            if (Wizard.CurrentView.IsReady?.Invoke() == false)
            {
                return;
            }

            if (Model.SaveConfiguration)
            {
                // A cancelled save stops the insert. A successful save clears the flag, so the
                // next insert won't prompt again.
                if (Save())
                {
                    Model.SaveConfiguration = false;
                }
                else
                {
                    return;
                }
            }

            Wizard.Insert();
        }

        /// <summary>
        /// Copies each model setting into the wizard, then re-derives the dependent flags, which
        /// can rewrite the model; values mode, for example, forces Dump on.
        /// </summary>
        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(UITaskPaneWizardModel.CurrentWizardViewModel):
                    OnCurrentViewChanged();
                    break;
                case nameof(UITaskPaneWizardModel.OutputMode):
                    // Formula and values modes are kept mutually exclusive in the wizard.
                    Wizard.FormulaMode = Model.OutputMode == UIOutputMode.Formula;
                    Wizard.ValuesMode = !Wizard.FormulaMode;
                    SyncModelCommonProperties();
                    break;
                case nameof(UITaskPaneWizardModel.Dump):
                    Wizard.Dump = Model.Dump;
                    SyncModelCommonProperties();
                    break;
                case nameof(UITaskPaneWizardModel.Transpose):
                    Wizard.Transpose = Model.Transpose;
                    SyncModelCommonProperties();
                    break;
            }
        }


        /// <summary>
        /// Goes from the selected view model to its controller, then to its wizard view, and makes
        /// that the wizard's current view. A null selection is ignored.
        /// </summary>
        private void OnCurrentViewChanged()
        {
            if (Model.CurrentWizardViewModel != null)
            {
                TaskPaneWizardViewController viewController = WizardViewModelsMap.Controllers[Model.CurrentWizardViewModel];
                TaskPaneWizardView taskPaneWizardView = WizardViewsMap.WizardViews[viewController];
                Wizard.SetView(taskPaneWizardView.Identifier);
                SyncModelToCurrentView();
            }
        }


        private void SyncModelToCurrentView()
        {
            WizardViewsMap.Controllers[Wizard.CurrentView].SyncModel();
            SyncModelCommonProperties();
        }

        /// <summary>
        /// Dump and transpose are offered only for views that aren't a single value. In values
        /// mode, dump is forced on and locked. In formula mode, transpose can change only while
        /// dump is on: formula mode with Dump false gives Transpose false and CanChangeTranspose
        /// false.
        /// </summary>
        private void SyncModelCommonProperties()
        {
            Model.OutputMode = Wizard.ValuesMode ? UIOutputMode.Values : UIOutputMode.Formula;
            Model.CanDump = Model.CanTransponse = !Wizard.CurrentView.SimpleValue;
            Model.Dump = Wizard.Dump;
            Model.Transpose = Wizard.Transpose;

            if (Model.OutputMode == UIOutputMode.Values)
            {
                Model.Dump = true;
                Model.CanChangeDump = false;
                Model.CanChangeTranspose = true;
            }
            else
            {
                Model.CanChangeDump = true;
                Model.CanChangeTranspose = Model.Dump;
                if (!Model.Dump)
                    Model.Transpose = false;
            }
        }

        /// <summary>
        /// The handler receives whatever view is current when the button is clicked, not when the
        /// button is built.
        /// </summary>
        private UICommandModel WizardCommandToModel(TaskPaneWizardCommand command)
        {
            return new UICommandModel(
                    new DelegateCommand(_ => { command.CommandHandler(Wizard, Wizard.CurrentView); })
                )
                {
                    Text = command.Title,
                    Tooltip = command.HelpTooltip
                }
                ;
        }

        /// <summary>
        /// Opens the registration window modally, passing CheckRegistration as its callback.
        /// </summary>
        protected void PurchasePro()
        {
            WindowFactory.BuildRegisterWindow(null, CheckRegistration).ShowDialog();
        }

        /// <summary>
        /// Registered when the wizard needs no pro licence, the store reports registration, or the
        /// wizard is sponsored.
        /// </summary>
        private void CheckRegistration()
        {
            Model.Registration.IsRegistered = !Wizard.RequirePro ||
                                              StoreManager.Instance.IsRegistered ||
                                              Wizard.IsSponsored;
        }

        protected override UIElement GetView()
        {
            return View;
        }

        protected override string GetTitle()
        {
            return Wizard.Title;
        }

        protected override string GetViewIdentifier()
        {
            // Empty string when there is no wizard or no current view.
            return Wizard?.CurrentView?.Identifier ?? "";
        }

        /// <summary>
        /// Two-way lookup: Controllers maps a wizard view to its controller, and WizardViews maps
        /// back.
        /// </summary>
        protected class WizardViewControllerMap : Map<TaskPaneWizardView, TaskPaneWizardViewController>
        {
            public Indexer<TaskPaneWizardView, TaskPaneWizardViewController> Controllers => Forward;
            public Indexer<TaskPaneWizardViewController, TaskPaneWizardView> WizardViews => Reverse;

            public WizardViewControllerMap(Map<TaskPaneWizardView, TaskPaneWizardViewController> map) : base(map)
            {
            }
        }

        /// <summary>
        /// Two-way lookup: Models maps a controller to its view model, and Controllers maps a
        /// selected view model back.
        /// </summary>
        protected class WizardViewModelControllerMap : Map<TaskPaneWizardViewController, UIWizardViewModel>
        {
            public Indexer<TaskPaneWizardViewController, UIWizardViewModel> Models => Forward;
            public Indexer<UIWizardViewModel, TaskPaneWizardViewController> Controllers => Reverse;

            public WizardViewModelControllerMap(Map<TaskPaneWizardViewController, UIWizardViewModel> map) : base(map)
            {
            }
        }
    }
}
