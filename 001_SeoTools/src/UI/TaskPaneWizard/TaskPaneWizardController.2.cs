using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using SeoTools.Connectors;
using SeoTools.Connectors.Wizard;
using SeoTools.Connectors.Wizard.UI;
using SeoTools.Networking;
using SeoTools.Store;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.TaskPane;
using SeoTools.UI.WPF.Controllers;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard;
using SeoToolsUI.TaskPaneWizard.Components;

namespace SeoTools.UI.TaskPaneWizard
{
	/// <summary>
	/// Generic task pane wizard controller.
	/// </summary>
	/// <remarks>
	/// View (WPF, MVVM) -> TaskPaneWizardView
	/// Controller (multiple, one for each wizard) -> TaskPaneWizardController
	/// Model (multiple , TaskPaneWizardView.DataContext) -> TaskPaneWizardModel
	/// </remarks>
	public class TaskPaneWizardController : TaskPaneController
	{
		// Dependencies
		private readonly IParameterControllerFactory _parameterControllerFactory;
		private readonly TaskPaneWizardConfigurationStorage _configurationStorage;

		// Last configuration name entered in the save prompt
		private string _configurationName;

		// View
		private readonly UITaskPaneWizardView _view;

		// View Model
		private readonly UITaskPaneWizardModel _model;

		// Model
		private readonly TaskPaneWizard _wizard;

		// View & View Model controller collections
		private WizardViewControllerMap _wizardViewsMap;
		private WizardViewModelControllerMap _wizardViewModelsMap;

		// Connector Reload objects
		private WizardConnectorRepository _wizardConnectorRepository;

		/// <summary>
		/// Occurs when the connectors are reloaded.
		/// </summary>
		public event EventHandler<ConnectorReloadEventArgs> Reload;

		/// <summary>
		/// Task pane wizard controller ctor.
		/// </summary>
		/// <param name="wizard">Task pane wizard.</param>
		/// <param name="parameterControllerFactory">Task pane wizard parameter view controller factory.</param>
		/// <param name="configurationStorage">Task pane wizard configuration storage.</param>
		public TaskPaneWizardController(TaskPaneWizard wizard,
			IParameterControllerFactory parameterControllerFactory,
			TaskPaneWizardConfigurationStorage configurationStorage)
		{
			_wizard = wizard ?? throw new ArgumentNullException(nameof(wizard));
			_parameterControllerFactory = parameterControllerFactory ??
			                              throw new ArgumentNullException(nameof(parameterControllerFactory));
			_configurationStorage = configurationStorage ??
			                        throw new ArgumentNullException(nameof(configurationStorage));

			// Build the View Model
			_model = new UITaskPaneWizardModel(
				new DelegateCommand(DataResourcesExecute, null),
				new UILinkViewModel("Data Resources", new Uri("http://www.seotools.com/data-resources/?utm_source=addin&utm_medium=website&utm_content=data_resources&utm_campaign=excel_menu"), new DelegateCommand(link => BackResultsCommand((Uri)link), null)),
				new DelegateCommand(_ => SaveCommand(), null),
				new DelegateCommand(LoadCommand, null),
				new DelegateCommand(ResetCommand, null),
				new DelegateCommand(DumpCommand, null),
				new DelegateCommand(TransposeCommand, null)
			);

			// On PropertyChanged
			Model.PropertyChanged += OnModelPropertyChanged;
			// The old and new view identifiers let the navigator switch panes.
			Model.CurrentWizardViewChanged += ModelCurrentWizardViewChanged;

			// Build the View
			var view = new UITaskPaneWizardView();
			view.DataContext = Model;
			_view = view;
		}

		/// <summary>
		/// Shows the wizard.
		/// </summary>
		public override void Show()
		{
			Show(null);
		}

		/// <summary>
		/// Shows the wizard.
		/// </summary>
		/// <param name="initialView">Initial view identifier</param>
		public virtual void Show(string initialView)
		{
			// Must be set before Wizard.Init. Wizard.Init must in turn run before Init, which
			// reads wizard state, and base.Show comes last so the pane opens with a populated
			// model.
			Wizard.InitialViewName = initialView;
			Wizard.Init();
			Init();
			base.Show();
		}

		/// <summary>
		/// View.
		/// </summary>
		protected UITaskPaneWizardView View => _view;

		/// <summary>
		/// View Model.
		/// </summary>
		protected UITaskPaneWizardModel Model => _model;

		/// <summary>
		/// Model.
		/// </summary>
		protected TaskPaneWizard Wizard => _wizard;

		/// <summary>
		/// Map of <see cref="TaskPaneWizardView"/> and <see cref="TaskPaneWizardViewController"/>.
		/// </summary>
		protected WizardViewControllerMap WizardViewsMap
		{
			get => _wizardViewsMap;
			private set => _wizardViewsMap = value;
		}

		/// <summary>
		/// Map of <see cref="TaskPaneWizardViewController"/> and <see cref="UIWizardViewModel"/>.
		/// </summary>
		protected WizardViewModelControllerMap WizardViewModelsMap
		{
			get => _wizardViewModelsMap;
			private set => _wizardViewModelsMap = value;
		}

		/// <summary>
		/// Gets task pane view (returns the View property).
		/// </summary>
		protected override UIElement GetView()
		{
			return View;
		}

		/// <summary>
		/// Gets task pane title (returns the wizard title).
		/// </summary>
		protected override string GetTitle()
		{
			return Wizard.Title;
		}

		/// <summary>
		/// Downloads the custom icon and sets it on the model.
		/// </summary>
		/// <param name="url">Icon url.</param>
		private void LoadCustomIcon(string url)
		{
			var request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = "GET";
			var storeProxy = SeoToolsSettings.Instance.StoreProxy;
			IWebProxy prox;
			// Any mode but SYSTEM uses the stored proxy server and credentials.
			if (storeProxy.Mode != SeoToolsUI.ViewModels.UIProxyModel.ProxyMode.SYSTEM)
			{
				prox = new WebProxy(storeProxy.Server);
				prox.Credentials = new NetworkCredential(storeProxy.Username, storeProxy.Password);
			}
			else
			{
				prox = WebRequest.GetSystemWebProxy();
				prox.Credentials = CredentialCache.DefaultCredentials;
			}
			request.Proxy = prox;
			// 30000 ms is 30 seconds.
			request.Timeout = 30000;
			// No catch here: a failed or timed-out request throws out through Init and Show.
			using (var responseStream = request.GetResponse().GetResponseStream())
			using (var reader = new BinaryReader(responseStream))
			using (var ms = new MemoryStream())
			{
				const int bufferSize = 100;
				var buffer = new byte[bufferSize];
				var bytesRead = reader.Read(buffer, 0, bufferSize);
				while (bytesRead > 0)
				{
					ms.Write(buffer, 0, bytesRead);
					bytesRead = reader.Read(buffer, 0, bufferSize);
				}

				// Rewound so the bitmap decodes from the first byte written.
				ms.Seek(0, SeekOrigin.Begin);
				ms.Position = 0;
				var imgUri = new BitmapImage();
				imgUri.BeginInit();
				// OnLoad makes the bitmap read the whole stream during EndInit, so the image stays
				// usable after the MemoryStream is disposed when the using block ends.
				imgUri.CacheOption = BitmapCacheOption.OnLoad;
				imgUri.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
				imgUri.UriSource = null;
				imgUri.StreamSource = ms;
				imgUri.EndInit();
				Model.CustomIconId = imgUri;
			}
		}

		/// <summary>
		/// Updates the view and model.
		/// </summary>
		protected void Init()
		{
			// Icon: default for some services, otherwise the wizard's custom icon
			var url = Wizard.Identifier == "Google" || Wizard.Identifier == "Yahoo" ? "data_provider.png" : Wizard.CustomIconId;
			// Downloads the icon only for a non-empty URL whose check returns 200. Any other
			// status leaves the default icon.
			Model.IsCustomIcon = !string.IsNullOrEmpty(url) && HttpUtils.IsValidUrl(url, null) == 200;

			if (Model.IsCustomIcon)
			{
				LoadCustomIcon(url);
			}

			// HasUpdates is a comma-separated list of identifiers. With "A,B", wizard "A" gets the
			// first message, any other wizard gets the settings message, and an empty list gives
			// "".
			Model.HasUpdate = string.IsNullOrEmpty(SeoTools.Connectors.Suite.HasUpdates) ? "" : SeoTools.Connectors.Suite.HasUpdates.Split(',').Contains(Wizard.Identifier) ? "Update to the latest version to leverage the latest features and increase recency and precision." : "Go to settings to update to the latest version to leverage the latest features and increase recency and precision.";

			Model.Registration = new UIRegistrationModel(new DelegateCommand(delegate { PurchasePro(); }, null));
			RefreshProState();
			Model.Authentication = new UIAuthenticationModel(
				Wizard.IsServiceLogin ? new DelegateCommand(OnLogin, null) : null,
				Wizard.IsServiceLogin ? new DelegateCommand(delegate { Logout(); }, null) : null
			)
			{
				// Sign-in is required only for service-login wizards that are not yet
				// authenticated.
				IsAuthenticationRequired = Wizard.IsServiceLogin && !Wizard.IsAuthenticated
			};

			if (!Model.Authentication.IsAuthenticationRequired)
			{
				OnLoggedIn();
			}
			else
			{
				OnLoggedOut();
			}
		}

		/// <summary>
		/// Logs in the wizard and updates the model.
		/// </summary>
		private async Task Login()
		{
			var cancellationTokenSource = new CancellationTokenSource();
			// The wait cursor and the authenticating flag are reset in finally, whatever the login
			// outcome.
			System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
			Model.Authentication.IsAuthenticating = true;
			try
			{
				await Wizard.Login(cancellationTokenSource);
				OnLoggedIn();
			}
			catch (CancelledException)
			{
				// do nothing
			}
			finally
			{
				Model.Authentication.IsAuthenticating = false;
				System.Windows.Input.Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Occurs when the login command executes.
		/// </summary>
		/// <param name="_"></param>
		private async void OnLogin(object _)
		{
			await Login();
		}

		/// <summary>
		/// Called when user is logged in.
		/// </summary>
		protected virtual void OnLoggedIn()
		{
			// Not logged in, nothing to do
			if (!Wizard.IsAuthenticated)
			{
				// Leaves commands and views untouched when the wizard is not authenticated.
				return;
			}

			// Every login rebuilds the commands and both maps, so controllers from an earlier
			// login are replaced.
			Model.Commands = new System.Collections.ObjectModel.ObservableCollection<UICommandModel>(Wizard.SignedInCommands.Select(ToTaskPaneCommand));

			// Built before the view-model map, because that map is keyed by this map's
			// controllers.
			WizardViewsMap = new WizardViewControllerMap(Wizard.Views.ToMap(view => new TaskPaneWizardViewController(Wizard, view, _parameterControllerFactory)));
			WizardViewModelsMap = new WizardViewModelControllerMap(
				 WizardViewsMap.Controllers.ToMap(controller => controller.Model));

			// Update View Model
			foreach (var vc in WizardViewModelsMap.Controllers)
			{
				var v = WizardViewsMap.WizardViews[vc];
				vc.Model.ViewIdentifier = v.Identifier;
			}
			Model.WizardViews = new System.Collections.ObjectModel.ObservableCollection<UIWizardViewModel>(WizardViewModelsMap.Models);
			// Wizard.CurrentView must be one of Wizard.Views for this lookup. Setting this
			// property raises PropertyChanged, which also reaches
			// UpdateCurrentWizardViewWithModel.
			Model.CurrentWizardViewModel = WizardViewsMap.Controllers[Wizard.CurrentView].Model;
			SyncModelWithWizard();

			if (Wizard.IsServiceLogin)
			{
				Model.Authentication.UserName = Wizard.AuthenticatedUsername;
			}

			Model.Authentication.IsAuthenticationRequired = false;
			if (Wizard.Views != null)
			{
				// Grouped combobox style applies only when the views span more than one group.
				Model.ApplyGroupedComboboxStyle = Wizard.Views.Select(p => p.Group).Distinct().Count() > 1;
			}
		}

		/// <summary>
		/// Show ConnectorManager
		/// </summary>
		private async Task ShowInstalledConnectors()
		{
			_wizardConnectorRepository = new WizardConnectorRepository(Wizard.Title);
			// Create the gui
			new UIConnectorsController(this._wizardConnectorRepository).Show();

			// Reloads the pane only when this wizard is not listed as having an update.
			if (!(SeoTools.Connectors.Suite.HasUpdates ?? "").Split(',').Contains(Wizard.Identifier))
			{
				ReloadWizard();
			}

			// Passes the number of listed updates: "A,B" gives "2", and an empty list gives "".
			await Ribbon.UpdateCountImgSuffixOnMainThread(string.IsNullOrEmpty(SeoTools.Connectors.Suite.HasUpdates) ? "" : SeoTools.Connectors.Suite.HasUpdates.Split(',').Count().ToString());
		}

		/// <summary>
		/// Closes the current pane and shows the reloaded connector.
		/// </summary>
		private void ReloadWizard()
		{
			// In this class WizardViews is set only in OnLoggedIn, so null means no views were
			// ever built for this pane.
			if (Model.WizardViews != null)
			{
				TaskPaneNavigator.ClosePane(Wizard.InitialViewName, true);
			}
			else
			{
				ReleasePane();
			}

			// Reset the cache for connector related components
			ConnectorManager.Instance.Value.Init();
			var suite = ConnectorManager.Instance.Value.GetInitializedSuite(Wizard.Identifier);
			// Falls back to the suite's first connector when the initial view no longer exists.
			// First throws if the suite has no connectors.
			var connectorName = suite.Connectors.Any(connector => connector.Key == Wizard.InitialViewName)
				? Wizard.Identifier + "" + Wizard.InitialViewName
				: Wizard.Identifier + "" + suite.Connectors.First().Key;
			TaskPaneWizardManager.Instance.ShowConnector(connectorName);
		}

		/// <summary>
		/// Called when user logs out of the wizard.
		/// </summary>
		private void Logout()
		{
			Wizard.Logout();
			OnLoggedOut();
		}

		/// <summary>
		/// Called when user logs out.
		/// Normally, it should be common for all wizards, but since at the moment wizards can be dynamically renamed,
		/// we do not know which wizard was selected after log off hence currentView would be null and will break.
		/// This is the reason of having this as a virtual method, instead of initial idea having it in the base class.
		/// </summary>
		protected virtual void OnLoggedOut()
		{
			// Only the commands and the login flag change; the view maps and view models from the
			// last login stay as they are.
			Model.Commands = new System.Collections.ObjectModel.ObservableCollection<UICommandModel>(Wizard.SignedOutCommands.Select(ToTaskPaneCommand));
			Model.Authentication.IsAuthenticationRequired = true;
		}

		/// <summary>
		/// Occurs when <see cref="INotifyPropertyChanged.PropertyChanged"/> event invokes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var propertyName = e.PropertyName;

			if (propertyName == nameof(UITaskPaneWizardModel.CurrentWizardViewModel))
			{
				UpdateCurrentWizardViewWithModel();
				return;
			}

			if (propertyName == nameof(UITaskPaneWizardModel.Transpose))
			{
				Wizard.Transpose = Model.Transpose;
				UpdateModelWithWizard();
				return;
			}

			if (propertyName == nameof(UITaskPaneWizardModel.OutputMode))
			{
				// Sets FormulaMode first, then ValuesMode to its negation, so after this line the
				// two flags are always opposite.
				Wizard.ValuesMode = !(Wizard.FormulaMode = Model.OutputMode == UIOutputMode.Formulas);
				UpdateModelWithWizard();
				return;
			}

			if (propertyName == nameof(UITaskPaneWizardModel.Dump))
			{
				Wizard.Dump = Model.Dump;
				UpdateModelWithWizard();
				return;
			}
		}

		/// <summary>
		/// Occurs when the current wizard view of the model changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ModelCurrentWizardViewChanged(object sender, CurrentWizardViewChangedEventArgs e)
		{
			TaskPaneNavigator.ShowPane(e.OldViewIdentifier, e.NewViewIdentifier, Model.CurrentWizardViewModel, this);
		}

		/// <summary>
		/// Sets the current wizard view with the selected view in the model.
		/// </summary>
		private void UpdateCurrentWizardViewWithModel()
		{
			// Null when no view is selected, so there is nothing to sync.
			if (Model.CurrentWizardViewModel == null)
				return;

			// Maps view model to controller to wizard view, using the reverse lookups.
			var viewController = WizardViewModelsMap.Controllers[Model.CurrentWizardViewModel];
			var view = WizardViewsMap.WizardViews[viewController];

			Wizard.SetView(view.Identifier);
			SyncModelWithWizard();
		}

		/// <summary>
		/// Sync the model from the current wizard.
		/// </summary>
		private void SyncModelWithWizard()
		{
			// Sync view
			WizardViewsMap.Controllers[Wizard.CurrentView].SyncModel();

			// Sync current wizard view with model
			UpdateModelWithWizard();
		}

		/// <summary>
		/// Update model with wizard.
		/// </summary>
		private void UpdateModelWithWizard()
		{
			Model.OutputMode = Wizard.ValuesMode ? UIOutputMode.Values : UIOutputMode.Formulas;
			// Views that return a simple value can neither dump nor transpose.
			Model.CanDump = Model.CanTransponse = !Wizard.CurrentView.SimpleValue;
			// If the model raises PropertyChanged for Dump or Transpose, OnModelPropertyChanged
			// copies the value back into Wizard and runs this method again.
			Model.Dump = Wizard.Dump;
			Model.Transpose = Wizard.Transpose;

			// In Formulas mode, Transpose can be changed only while Dump is on, and turning Dump
			// off clears Transpose. Values mode forces Dump on, locks it and leaves Transpose
			// free.
			if (Model.OutputMode != UIOutputMode.Values)
			{
				Model.CanChangeDump = true;
				Model.CanChangeTranspose = Model.Dump;

				if (!Model.Dump)
				{
					Model.Transpose = false;
				}
			}
			else
			{
				Model.Dump = true;
				Model.CanChangeDump = false;
				Model.CanChangeTranspose = true;
			}
		}

		/// <summary>
		/// Utility method that converts from <see cref="TaskPaneWizardCommand"/> to <see cref="UICommandModel"/>.
		/// </summary>
		/// <param name="wizardCommand"></param>
		/// <returns></returns>
		private UICommandModel ToTaskPaneCommand(TaskPaneWizardCommand wizardCommand)
		{
			var command = new UICommandModel(
				new DelegateCommand(delegate { wizardCommand.CommandHandler(Wizard, Wizard.CurrentView); }, null)
			)
			{
				Text = wizardCommand.Title,
				Tooltip = wizardCommand.HelpTooltip
			};

			return command;
		}

		/// <summary>
		/// Shows PurchasePro.
		/// </summary>
		protected void PurchasePro()
		{
			// RefreshProState is passed as a callback so that registering from the dialog updates
			// the model.
			var wndRegister = WindowFactory.BuildRegisterWindow(null, RefreshProState);
			wndRegister.ShowDialog();
		}

		/// <summary>
		/// Refreshes pro state in model and view.
		/// </summary>
		private void RefreshProState()
		{
			// Registered if the wizard needs no Pro licence, the store reports a registration, or
			// the wizard is sponsored.
			Model.Registration.IsRegistered = !Wizard.RequirePro || StoreManager.Instance.IsRegistered || Wizard.IsSponsored;
		}

		/// <summary>
		/// Gets index of the current view.
		/// </summary>
		protected override string GetViewIdentifier()
		{
			// Returns "" when there is no wizard or current view.
			return Wizard?.CurrentView?.Identifier ?? "";
		}

		/// <summary>
		/// Occurs when the data resources command executes.
		/// </summary>
		/// <param name="_"></param>
		private async void DataResourcesExecute(object _)
		{
			await this.ShowInstalledConnectors();
		}

		/// <summary>
		/// Opens an external URL.
		/// </summary>
		/// <param name="startProcessInfo"></param>
		private void BackResultsCommand(Uri startProcessInfo)
		{
			SeoToolsUtils.eaz(startProcessInfo.OriginalString);
		}

		/// <summary>
		/// Prompts for a configuration name and saves the current configuration.
		/// </summary>
		private bool SaveCommand()
		{
			var configurationsNames = _configurationStorage.GetConfigurations(Wizard, Wizard.CurrentView);
			var promptController = new UIPromptController("Save Configuration", "Configuration", _configurationName, false, configurationsNames);
			var result = promptController.Prompt();

			// Null means the prompt was cancelled. Returning false lets TransposeCommand abort the
			// insert.
			if (result == null)
			{
				return false;
			}

			// The remembered name fills in the next save prompt.
			_configurationName = result;
			_configurationStorage.Save(Wizard, Wizard.CurrentView, result);
			return true;
		}

		/// <summary>
		/// Lets the user select a saved configuration and loads it.
		/// </summary>
		/// <param name="_"></param>
		private void LoadCommand(object _)
		{
			var configurationsNames = _configurationStorage.GetConfigurations(Wizard, Wizard.CurrentView);
			var promptController = new UISelectDialogController("Select Configuration", configurationsNames, Rename, Delete);
			var index = promptController.Select();

			if (!index.HasValue)
			{
				return;
			}

			// The index refers to the list from GetConfigurations for this view, and Rename and
			// Delete use the same indexing.
			_configurationStorage.Load(Wizard, Wizard.CurrentView, index.Value);
			SyncModelWithWizard();
		}

		/// <summary>
		/// Renames the configuration name.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="newName"></param>
		private void Rename(int index, string newName)
		{
			_configurationStorage.Rename(Wizard, Wizard.CurrentView, index, newName);
		}

		/// <summary>
		/// Removes the configuration name.
		/// </summary>
		/// <param name="index"></param>
		private void Delete(int index)
		{
			_configurationStorage.Remove(Wizard, Wizard.CurrentView, index);
		}

		/// <summary>
		/// Resets the wizard.
		/// </summary>
		/// <param name="_"></param>
		private void ResetCommand(object _)
		{
			Wizard.Reset();
			SyncModelWithWizard();
			// After a reset, the save-on-insert option is also cleared.
			Model.SaveConfiguration = false;
		}

		/// <summary>
		/// Reads the wizard settings from the formula of the current cell.
		/// </summary>
		/// <param name="_"></param>
		private void DumpCommand(object _)
		{
			Wizard.ReadFromCurrentCellFormula();
			SyncModelWithWizard();
		}

		/// <summary>
		/// Inserts the formula of the current view.
		/// </summary>
		/// <param name="_"></param>
		private void TransposeCommand(object _)
		{
			// Refreshed right before inserting, because the licence may have changed since the
			// pane opened.
			RefreshProState();

			if (!Model.Registration.IsRegistered)
			{
				return;
			}

			// Activates the Excel window that owns the current view so the formula goes into that
			// workbook.
			if (Model.CurrentWizardViewModel.OwnerWindow != SeoToolsFunctions.ActiveExcelHwnd)
			{
				ExcelUtils.ActivateExcelWindow(Model.CurrentWizardViewModel.OwnerWindow);
			}

			// IsReady is optional. Only an explicit false stops the insert, and a null delegate
			// counts as ready.
			if (Wizard.CurrentView.IsReady?.Invoke() == false)
			{
				return;
			}

			// Saving happens before the insert: a cancelled save cancels the insert, and the flag
			// clears after one successful save.
			if (Model.SaveConfiguration)
			{
				if (!SaveCommand())
				{
					return;
				}

				Model.SaveConfiguration = false;
			}

			Wizard.Insert();
		}

		/// <summary>
		/// Map of wizard views and their controllers.
		/// </summary>
		protected class WizardViewControllerMap : Map<TaskPaneWizardView, TaskPaneWizardViewController>
		{
			public WizardViewControllerMap(Map<TaskPaneWizardView, TaskPaneWizardViewController> map) : base(map)
			{
			}

			/// <summary>
			/// Forward and Reverse give lookups in both directions over the same pairs.
			/// </summary>
			public Indexer<TaskPaneWizardView, TaskPaneWizardViewController> Controllers => Forward;

			public Indexer<TaskPaneWizardViewController, TaskPaneWizardView> WizardViews => Reverse;
		}

		/// <summary>
		/// Map of wizard view controllers and their view models.
		/// </summary>
		protected class WizardViewModelControllerMap : Map<TaskPaneWizardViewController, UIWizardViewModel>
		{
			public WizardViewModelControllerMap(Map<TaskPaneWizardViewController, UIWizardViewModel> map) : base(map)
			{
			}

			public Indexer<TaskPaneWizardViewController, UIWizardViewModel> Models => Forward;

			public Indexer<UIWizardViewModel, TaskPaneWizardViewController> Controllers => Reverse;
		}
	}
}
