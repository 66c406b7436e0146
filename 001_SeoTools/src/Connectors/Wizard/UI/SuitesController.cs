 /*
  * Loads pages of connector suites that match the current filter or search into the wizard's list
  * and tracks which suite is selected. Load starts a fresh list for a new filter. The Load command
  * appends the next page. Reload refetches as many suites as were fetched and keeps the selection by
  * suite Id. Each fetch cancels the previous one through a shared cancellation source guarded by a
  * lock. A two-way map ties each list row to its suite, and an installed or not-installed toggle
  * narrows each page against suites found in local storage.
  */
 using SeoTools.Connectors.Storages;
using SeoTools.Connectors.Wizard;
using SeoTools.Utils;
using SeoToolsConnectorApi.Common;
using SeoToolsUI.Connectors.Suites;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard.UI
{
    public class SuitesController
    {
        public IWizardConnectorRepository _repository;
        private const int SuitesLimit = 1000;
        private SuiteMap _suitesMap;
        private int _suitesFetched;
        private BaseFilter _filter;
        private string _search;
        private readonly object _locker = new object();
        private CancellationTokenSource _loadCancelSource;

        public UISuitesModel Model { get; }
        public WizardSuite Suite { get; private set; }
        public event EventHandler SuiteChanged;

        public SuitesController(IWizardConnectorRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            // The next page starts at the number of suites already fetched, so this command follows
            // an earlier Load that created the map.
            Model = new UISuitesModel
            {
                Load = new DelegateCommand(async _ =>
                {
                    Model.LoadingMoreSuites = true;
                    await Load(_suitesFetched, SuitesLimit);
                })
            };
            // Selecting a row resolves its suite through the reverse map. Changing the installed
            // toggle reloads from the first page with the stored filter and search, without
            // awaiting it.
            Model.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Model.SelectedSuite))
                {
                    Suite = Model.SelectedSuite != null ? _suitesMap.Suites[Model.SelectedSuite] : null;
                    SuiteChanged?.Invoke(this, new EventArgs());
                }
                if (e.PropertyName == nameof(Model.SuiteFilter))
                {
                    Load(_filter, _search);
                }
            };
        }

        public async Task Load(BaseFilter filter, string search)
        {
            // A null filter means a plain search, labelled Search:.
            Model.Category = filter?.Match(category => "Category: " + category.CategoryName,
                                            all => "Category: All",
                                            newF => "Category: New",
                                            upd => "Category: Updates")  ?? "Search:";
            _filter = filter;
            _search = search;
            Model.IsReloading = true;
            Model.Suites.Clear();
            // A new map each time, so the paging offset restarts at zero.
            _suitesMap = new SuiteMap();
            _suitesFetched = 0;
            await Load(0, SuitesLimit);
        }

        public async Task Reload()
        {
            // The selection is remembered by suite Id because the reload rebuilds every row model.
            var curSuiteId = Model.SelectedSuite != null ? _suitesMap.Suites[Model.SelectedSuite].Suite.Id : null;
            var suitesLoaded = _suitesFetched;
            Model.IsReloading = true;
            Model.Suites.Clear();
            _suitesMap = new SuiteMap();
            _suitesFetched = 0;
            // Refetches everything in one request from offset 0. For example, with 1000 plus 350
            // suites fetched, the limit is 1350.
            await Load(0, suitesLoaded);
            var curSuite = _suitesMap.Suites.FirstOrDefault(s => s.Suite.Id == curSuiteId);
            // If the remembered suite is not in the new results, the selection is cleared.
            Model.SelectedSuite = curSuite != null ? _suitesMap.Models[curSuite] : null;
        }

        private async Task Load(int offset, int limit)
        {
            CancellationTokenSource loadCancelSource;
            // Cancels any fetch still running and installs a new source under the lock. The local
            // copy lets this call check later whether its own token was cancelled.
            lock (_locker)
            {
                _loadCancelSource?.Cancel();
                _loadCancelSource = new CancellationTokenSource();
                loadCancelSource = _loadCancelSource;
            }
            var token = loadCancelSource.Token;
            var loadCancelled = false;
            SearchResult<WizardSuite> suites = null;
            try
            {
                suites = await LoadFromRepository(offset, limit, token);
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                loadCancelled = true;
            }
            if (loadCancelled)
            {
                Model.HasMoreSuites = false;
                // A superseded call disposes only its own source, because the field already holds
                // the newer one.
                loadCancelSource.Dispose();
            }
            else
            {
                // A failed fetch yields null, so no more pages are offered.
                Model.HasMoreSuites = suites?.HasMore ?? false;
                if (suites != null)
                {
                    _suitesFetched = offset + suites.Items.Count();
                    var suitesInStorage = ConnectorManager.Instance.Value.WizardConnectors;
                    var installed = 0;
                    foreach (var suite in suites.Items)
                    {
                        // Counts this page's suites that exist in local storage by identifier,
                        // before the toggle decides whether the row is added.
                        installed += Convert.ToInt32(suitesInStorage.Suites.Any(e => e.Identifier.Equals(suite.Suite.Id)));
                        switch (Model.SuiteFilter)
                        {
                            case UISuitesModel.SuiteFilters.Installed:
                                if (!suitesInStorage.Suites.Any(e => e.Identifier.Equals(suite.Suite.Id)))
                                {
                                    continue;
                                }
                                _suitesMap.Add(suite, new UISuiteModel()
                                {
                                    Name = suite.Suite.Name,
                                });
                                continue;
                            case UISuitesModel.SuiteFilters.NotInstalled:
                                // All with a negated match means no storage entry matches, so only
                                // suites absent from storage are added.
                                if (!suitesInStorage.Suites.All(e => !e.Identifier.Equals(suite.Suite.Id)))
                                {
                                    continue;
                                }
                                _suitesMap.Add(suite, new UISuiteModel()
                                {
                                    Name = suite.Suite.Name,
                                });
                                continue;
                            default:
                                _suitesMap.Add(suite, new UISuiteModel
                                {
                                    Name = suite.Suite.Name,
                                });
                                continue;
                        }
                    }
                    // Labels count only the items of this fetch. For example, 40 suites with 15 in
                    // storage read Installed (15) and Not installed (25).
                    Model.SuitesInstalledLabel = $"Installed ({installed})";
                    Model.SuitesNonInstalledLabel = $"Not installed ({suites.Items.Count() - installed})";
                    // Rebuilds the bound collection from the whole map, so an appended page shows
                    // together with the earlier ones.
                    Model.Suites = new ObservableCollection<UISuiteModel>(_suitesMap.Models);
                }
                Model.IsReloading = false;
                lock (_locker)
                {
                    if (_loadCancelSource == loadCancelSource)
                    {
                        _loadCancelSource = null;
                    }
                }
                loadCancelSource.Dispose();
            }
            Model.LoadingMoreSuites = false;
            // After a New or Updates view, the toggle is set to Not installed or Installed
            // respectively.
            if (_filter?.Name == "New")
            {
                Model.SuiteFilter = UISuitesModel.SuiteFilters.NotInstalled;
            }
            else if (_filter?.Name == "Updates")
            {
                Model.SuiteFilter = UISuitesModel.SuiteFilters.Installed;
            }

            // A pending start name selects the first row with that suite name once, then is
            // cleared so later loads keep the user's selection.
            if (!string.IsNullOrEmpty(WizardConnectorRepository.FiltereredStart))
            {
                Model.SelectedSuite = _suitesMap.Models
                    .Where(e => e.Name == WizardConnectorRepository.FiltereredStart)
                    .FirstOrDefault();
                WizardConnectorRepository.FiltereredStart = null;
            }
        }

        private async Task<SearchResult<WizardSuite>> LoadFromRepository(int offset, int limit, CancellationToken token)
        {
            SearchResult<WizardSuite> suites = null;
            try
            {
                // Category, all and updates views pass the search text, while the new view ignores
                // it. With no filter, a plain search runs across all categories.
                suites = await (_filter?.Match(
                    category => _repository.GetSuites(_search, category.CategoryName, offset, limit, token),
                    all => _repository.GetSuites(_search, null, offset, limit, token),
                    newF => _repository.GetNewSuites(offset, limit, token),
                    updates => _repository.GetUpdatedSuites(_search, null, offset, limit, token)
                ) ?? _repository.GetSuites(_search, null, offset, limit, token));
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                // Cancellation is rethrown so Load can recognise it; other errors the handler
                // reports leave suites null.
                throw;
            }
            catch (Exception ex) when (WizardErrorHandler.Handle(ex)) { }

            return suites;
        }



        /// <summary>
        /// Models maps a suite to its row; Suites maps a row back to its suite.
        /// </summary>
        private class SuiteMap : Map<WizardSuite, UISuiteModel>
        {
            public Indexer<WizardSuite, UISuiteModel> Models => Forward;
            public Indexer<UISuiteModel, WizardSuite> Suites => Reverse;
            
        }
    }
}
