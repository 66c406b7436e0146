using SeoTools.Connectors.Storages;
using SeoTools.Utils;
using SeoToolsConnectorApi.Common;
using SeoToolsUI.Connectors.Suites;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard.UI
{
  public class SuitesController
  {
    private class SuiteModelMap : Map<WizardSuite, UISuiteModel>
    {
      public Indexer<WizardSuite, UISuiteModel> ModelsBySuite
      {
        get
        {
          return Forward;
        }
      }

      public Indexer<UISuiteModel, WizardSuite> SuitesByModel
      {
        get
        {
          return Reverse;
        }
      }
    }

    private const int PAGING_SIZE = 1000;

    public IWizardConnectorRepository _repository;

    private SuiteModelMap _loadMoreModelsSuites;

    private BaseFilter _loadMoreSuiteFilters;
    private string _loadMoreSearch;
    private int _loadMoreFetchedCount;

    private readonly object _suiteLock = new object();
    private CancellationTokenSource _tokenSuitesLoading;

    private readonly UISuitesModel _suitesModel;
    public UISuitesModel Model
    {
      get
      {
        return _suitesModel;
      }
    }

    private WizardSuite _suite;
    public WizardSuite Suite
    {
      get
      {
        return _suite;
      }
      private set
      {
        _suite = value;
      }
    }

    public event EventHandler SuiteChanged;

    public SuitesController(IWizardConnectorRepository repository)
    {
      _repository = repository ?? throw new ArgumentNullException("repository");
      _suitesModel = new UISuitesModel();
      _suitesModel.Load = new DelegateCommand(LoadMoreSuites_Execute, null);
      Model.PropertyChanged += Model_PropertyChanged;
    }

    public async Task Load(BaseFilter filter, string search)
    {
      Model.Category = filter?.Match(
        categoryFilter => $"{Filters.CATEGORY_SPACE}{categoryFilter.CategoryName}",
        _ => Filters.ALL_CATEGORIES, 
        _ => Filters.NEW_CATEGORY,
        _ => Filters.UPDATED_CATEGORY) ?? Filters.ALL_CATEGORIES;

      _loadMoreSuiteFilters = filter;
      _loadMoreSearch = search;

      _loadMoreModelsSuites = new SuiteModelMap();
      _loadMoreFetchedCount = 0;
      Model.IsReloading = true;
      Model.Suites.Clear();

      await LoadSuites(0, PAGING_SIZE);
    }

    public async Task Reload()
    {
      // Keep the selected suite's id before the map is replaced, because the old model can't be
      // looked up in the new map.
      string category = Model.SelectedSuite == null ? null : this._loadMoreModelsSuites.SuitesByModel[Model.SelectedSuite].Suite.Id;//stores the currently selected suite if there are any

      // Reload fetches everything fetched so far (at least one page) as one request from offset 0,
      // so the list keeps its length instead of dropping back to one page.
      int size = Math.Max(_loadMoreFetchedCount, PAGING_SIZE);
      Model.IsReloading = true;
      Model.Suites.Clear();
      _loadMoreModelsSuites = new SuiteModelMap();
      _loadMoreFetchedCount = 0;
      await LoadSuites(0, size);
      // Selection is restored by suite id. If the suite is no longer returned, the selection
      // becomes null.
      WizardSuite suite = _loadMoreModelsSuites.SuitesByModel.FirstOrDefault(aSuite => aSuite.Suite.Id == category);
      Model.SelectedSuite = suite != null ? _loadMoreModelsSuites.ModelsBySuite[suite] : null;
    }

    private async Task LoadSuites(int itemsSkip, int itemsTake)
    {
      CancellationTokenSource tokenSource;
      object lockObj = _suiteLock;
      bool lockTaken = false;
      try
      {
        // Starting a load cancels any load still in flight, so only the newest request updates the
        // model. The lock guards the swap of the shared token source.
        System.Threading.Monitor.Enter((object)lockObj, ref lockTaken);
        if (_tokenSuitesLoading != null)
        {
          this._tokenSuitesLoading.Cancel();
        }
        _tokenSuitesLoading = new CancellationTokenSource();
        tokenSource = _tokenSuitesLoading;
      }
      finally
      {
        if (lockTaken)
          System.Threading.Monitor.Exit((object)lockObj);
      }

      CancellationToken cancelToken = tokenSource.Token;
      bool isCanceled = false;
      SearchResult<WizardSuite> suiteResults = null;

      try
      {
        suiteResults = await GetMoreResultsAsync(itemsSkip, itemsTake, cancelToken);
      }
      catch (Exception) when (cancelToken.IsCancellationRequested)
      {
        isCanceled = true;
      }

      if (isCanceled)
      {
        Model.HasMoreSuites = false;
        tokenSource.Dispose();
      }
      else
      {
        // A null result, from an error already handled, counts as no further pages.
        Model.HasMoreSuites = suiteResults?.HasMore ?? false;
      }

      if (suiteResults != null)
      {
        _loadMoreFetchedCount += suiteResults.Items.Count();
        WizardConnectorStorage Storage = ConnectorManager.Instance.Value.WizardConnectors;
        int installedCount = 0;

        foreach (WizardSuite suite in suiteResults.Items)
        {
          // Installed counts cover every fetched item whatever the filter. If a page holds 5
          // suites and 2 are installed, the labels show 2 and 3.
          installedCount += Convert.ToInt32(Storage.Suites.Any(connectorSuite => connectorSuite.Identifier.Equals(suite.Suite.Id)));

          var suiteModel = new UISuiteModel { Name = suite.Suite.Name };

          // The installed and available filters are applied here after fetching, so a page can add
          // fewer than PAGING_SIZE models.
          switch (this.Model.SuiteFilter)
          {
            case UISuitesModel.SuiteFilters.InstalledSuites:
              if (Storage.Suites.Any(connectorSuite => connectorSuite.Identifier.Equals(suite.Suite.Id)))
                _loadMoreModelsSuites.Add(suite, suiteModel);
              break;
            case UISuitesModel.SuiteFilters.AvailableSuites:
              if (Storage.Suites.All(connectorSuite => !connectorSuite.Identifier.Equals(suite.Suite.Id)))
                _loadMoreModelsSuites.Add(suite, suiteModel);
              break;
            default:
              _loadMoreModelsSuites.Add(suite, suiteModel);
              break;
          }
        }

        Model.SuitesInstalledLabel = string.Format(Properties.Resources.SuitesController_Installed, installedCount);
        Model.SuitesNonInstalledLabel = string.Format(Properties.Resources.SuitesController_NotInstalled,
          suiteResults.Items.Count() - installedCount);
        // The map accumulates across load-more calls, so the new collection holds all pages loaded
        // so far.
        Model.Suites = new System.Collections.ObjectModel.ObservableCollection<UISuiteModel>(_loadMoreModelsSuites.ModelsBySuite);
      }
      Model.IsReloading = false;
      object lockObj1 = _suiteLock;
      bool lockTaken1 = false;
      try
      {
        System.Threading.Monitor.Enter(lockObj1, ref lockTaken1);
        if (this._tokenSuitesLoading != null && this._tokenSuitesLoading == tokenSource)
        {
          _tokenSuitesLoading.Dispose();
          _tokenSuitesLoading = null;
        }
      }
      finally
      {
        if (lockTaken1)
          System.Threading.Monitor.Exit(lockObj1);
      }
      Model.LoadingMoreSuites = false;

      // A one-time preselection by name, cleared so later loads don't select it again.
      if (!String.IsNullOrEmpty(WizardConnectorRepository.FiltereredStart))
      {
        this.Model.SelectedSuite = _loadMoreModelsSuites.ModelsBySuite.Where(s => s.Name == WizardConnectorRepository.FiltereredStart).FirstOrDefault();
        WizardConnectorRepository.FiltereredStart = null;
      }
    }

    private async Task<SearchResult<WizardSuite>> GetMoreResultsAsync(int itemsSkip, int itemsTake, CancellationToken cancelToken)
    {
      try
      {
        // With no filter, all suites are searched. Only the "new" branch ignores the search text.
        return
         await (_loadMoreSuiteFilters?.Match(
           cat => _repository.GetSuites(_loadMoreSearch, cat.CategoryName, itemsSkip, itemsTake, cancelToken)
           , _ => this._repository.GetSuites(this._loadMoreSearch, (string)null, new int?(itemsSkip),
                  new int?(itemsTake), cancelToken)
           , _ => this._repository.GetNewSuites(new int?(itemsSkip), new int?(itemsTake), cancelToken)
           , _ => this._repository.GetUpdatedSuites(this._loadMoreSearch, (string)null,
                   new int?(itemsSkip), new int?(itemsTake), cancelToken)) ??
               this._repository.GetSuites(this._loadMoreSearch, (string)null, new int?(itemsSkip),
                 new int?(itemsTake), cancelToken));
      }
      catch (Exception) when (cancelToken.IsCancellationRequested)
      {
        // Cancellation is rethrown so LoadSuites can tell it apart from a failure. Other errors
        // are swallowed and yield null only when WizardErrorHandler.Handle returns true.
        throw;
      }
      catch (Exception ex) when (WizardErrorHandler.Handle(ex))
      {
      }
      return null;
    }

    private async void LoadMoreSuites_Execute(object parameter)
    {
      Model.LoadingMoreSuites = true;
      // The next page starts after the suites already fetched.
      await LoadSuites(_loadMoreFetchedCount, PAGING_SIZE);
    }

    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(Model.SelectedSuite))
      {
        Suite = Model.SelectedSuite == null ? null : _loadMoreModelsSuites.SuitesByModel[Model.SelectedSuite];
        // Raised on every selection change, including a change to null.
        SuiteChanged?.Invoke(this, new EventArgs());
      }
      else if (e.PropertyName == nameof(Model.SuiteFilter))
      {
        // A filter change reloads from the first page with the current filter and search, without
        // awaiting.
        Load(_loadMoreSuiteFilters, _loadMoreSearch);
      }
    }
  }
}
