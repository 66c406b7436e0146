/*
 * Drives the connector browsing dialog. The constructor builds filter, suite-list and suite-detail
 * controllers over one repository and joins their models into a single window model. Events chain
 * them: a filter change reloads the suite list, picking a suite shows its details, and a finished
 * detail action reloads both filters and suites. Show starts the asynchronous load and then blocks
 * in the modal dialog while loading goes on. Errors in each async step go through
 * WizardErrorHandler.
 */
using ExcelDna.Integration;
using SeoTools.Connectors.Parsers;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.WPF.Controllers;
using System;
using System.Diagnostics;
using System.Windows;
using System.Runtime.CompilerServices;
using SeoToolsUI.Connectors;
using SeoToolsUI.Shared.Commands;

namespace SeoTools.Connectors.Wizard.UI
{
    public class UIConnectorsController {

        private readonly IWizardConnectorRepository _repository;
        private readonly FiltersController _filters;
        private readonly SuitesController _suites;

        private UIConnectorsModel Model { get; }
        private UIConnectorsWindow View { get; }

        public UIConnectorsController(IWizardConnectorRepository repository) {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _filters = new FiltersController(repository);
            _suites = new SuitesController(repository);
            var suiteDetails = new SuiteDetailsController(repository);

            // Close captures View, which is assigned only at the end of the constructor. The
            // lambda reads it when the command runs, so by then it holds the window.
            Model = new UIConnectorsModel {
               Filters = _filters.Model,
               Suites = _suites.Model,
               SuiteDetails = suiteDetails.Model,
               Close = new SeoToolsUI.MVVM.DelegateCommand(_ => { View.Close(); }),
               MissingConnectorCommand = new RelayCommand(() => {
                   // Opens the page with the shell's default handler, normally the browser.
                   Process.Start("https://links.example/missingaconnector");
               })
            };

            _filters.FilterChanged += (s, e) => {
                LoadSuites();
            };

            _suites.SuiteChanged += (s, e) => {
                // A null selection leaves the details that are already shown unchanged.
                if (_suites.Suite != null) {
                    suiteDetails.ShowSuite(_suites.Suite);
                }
            };

            // IsLoading is raised here and is cleared by Reload once the filters have reloaded.
            suiteDetails.Changing += (s, e) => { Model.IsLoading = true; }; 
            suiteDetails.Finished += (s, e) => {
                Reload();
            };

            View = new UIConnectorsWindow {
                DataContext = Model
            };
        }

        public void Show() {
            Model.IsLoading = true;
            // Load is async void, so it runs up to its first await and returns. The dialog
            // therefore opens while the repository is still initializing.
            Load();
            WindowFactory.SetupWindow(View).ShowDialog();
        }

        private async void Load()
        {
            try
            {
                // If initialization fails and Handle accepts the error, the window is closed and
                // nothing else loads. An error that Handle rejects is not caught here.
                await _repository.Initialize();
            }
            catch (Exception e) when (WizardErrorHandler.Handle(e))
            {
                View?.Close();
                return;
            }

            try
            {
                await _filters.Load();
                // The busy state ends as soon as filters exist; the count and the suite list fill
                // in afterwards.
                Model.IsLoading = false;
                Model.TotalCount = await _repository.GetTotalSuitsCount();
                await _suites.Load(_filters.Filter, _filters.Search);
            }
            catch (Exception e) when (WizardErrorHandler.Handle(e))
            {
                Model.IsLoading = false;
            }
        }

        private async void Reload() {
            try  {
                await _filters.Reload();
                Model.IsLoading = false;
                await _suites.Reload();
            } catch (Exception e) when (WizardErrorHandler.Handle(e))
            {
                Model.IsLoading = false;
            }
        }

        private async void LoadSuites()
        {
            try {
                // Uses the filter and search text current at the moment the event fires.
                await _suites.Load(_filters.Filter, _filters.Search);
            } catch (Exception e) when (WizardErrorHandler.Handle(e))
            {
                // NOP
            }
        }
    }
}
