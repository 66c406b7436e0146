using System;
using System.Windows;
using SeoTools.Core;
using SeoTools.Core.Wizard;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.Connectors;
using SeoToolsUI.Connectors.Filters;
using SeoToolsUI.Connectors.SuiteDetails;
using SeoToolsUI.Connectors.Suites;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared.Commands;

namespace SeoTools.Connectors.Wizard.UI
{
    public class UIConnectorsController
    {
        private readonly IWizardConnectorRepository _repository;
        private readonly FiltersController _filtersController;
        private readonly SuitesController _suitesController;

        public UIConnectorsController(IWizardConnectorRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException("repository");
            _filtersController = new FiltersController(repository);
            _suitesController = new SuitesController(repository);
            var suiteDetailsController = new SuiteDetailsController(repository);

            // Bind models together
            var connectorsModel = new UIConnectorsModel();
            connectorsModel.Filters = _filtersController.Model;
            connectorsModel.Suites = _suitesController.Model;
            connectorsModel.SuiteDetails = suiteDetailsController.Model;
            connectorsModel.Close = new DelegateCommand(_ => CloseWindow());
            connectorsModel.MissingConnectorCommand = new RelayCommand(() =>
            {
                System.Diagnostics.Process.Start("http://www.fenvaza.com/tools/seo-toolkit/connectors/");
            });
            // Must be assigned before the view is built, since it becomes the DataContext.
            Model = connectorsModel;

            // Register event handlers
            _filtersController.FilterChanged += (s, e) => LoadSuites();
            _suitesController.SuiteChanged += (s, e) =>
                {
                    // A null selection leaves the previous details shown.
                    if (_suitesController.Suite != null)
                    {
                        suiteDetailsController.ShowSuite(_suitesController.Suite);
                    }
                };
            // The busy state set here is cleared after filters and suites finish reloading or the reload fails.
            suiteDetailsController.Changing += (s, e) => Model.IsLoading = true;
            suiteDetailsController.Finished += async (s, e) => await ReloadModelsAsync();

            View = new UIConnectorsWindow() {DataContext = Model};
        }

        private UIConnectorsModel Model { get; set; }

        private UIConnectorsWindow View { get; set; }

        public void Show()
        {
            Model.IsLoading = true;
            // Not awaited: loading runs until its first await, then continues on the dispatcher
            // while ShowDialog blocks, so it must start before the dialog opens.
            LoadModelsAsync();
            WindowFactory.PrepareOwnedWindow(View).ShowDialog();
        }

        private async void LoadModelsAsync()
        {
            try
            {
                await _repository.Initialize();
            }
            catch (Exception ex) when (WizardErrorHandler.Handle(ex))
            {
                // A failed repository initialization closes the dialog, and no filters or suites
                // are loaded.
                View?.Close();
                return;
            }

            try
            {
                await _filtersController.Load();
                await _suitesController.Load(_filtersController.Filter, _filtersController.Search);

                // Cleared before the total count arrives, so the list is usable while the count is
                // still loading.
                Model.IsLoading = false;
                Model.TotalCount = await _repository.GetTotalSuitsCount();
            }
            catch (Exception ex) when (WizardErrorHandler.Handle(ex))
            {
                Model.IsLoading = false;
            }
        }

        private async void LoadSuites()
        {
            try
            {
                await _suitesController.Load(_filtersController.Filter, _filtersController.Search);
            }
            catch (Exception ex) when (WizardErrorHandler.Handle(ex))
            {
            }
        }

        private async System.Threading.Tasks.Task ReloadModelsAsync()
        {
            try
            {
                await _filtersController.Reload();
                await _suitesController.Reload();
                Model.IsLoading = false;
            }
            catch (Exception ex) when (WizardErrorHandler.Handle(ex))
            {
                Model.IsLoading = false;
            }
        }

        private void CloseWindow()
        {
            View.Close();
        }
    }
}
