using SeoTools.Connectors.Wizard.Server.Connector;
using SeoTools.Utils;
using SeoToolsUI.Connectors.Filters;
using SeoToolsUI.Shared;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard.UI
{
    public class FiltersController
    {
        private readonly IWizardConnectorRepository _wizardConnectorRepository;

        public UIFiltersModel Model => _model;

        private readonly UIFiltersModel _model;

        public BaseFilter? Filter { get; private set; }

        public string? Search { get; private set; }


        public event EventHandler FilterChanged;

        public FiltersController(IWizardConnectorRepository wizardConnectorRepository)
        {
            _wizardConnectorRepository = wizardConnectorRepository
                ?? throw new ArgumentNullException(nameof(wizardConnectorRepository));

            _model = new UIFiltersModel();
            _model.PropertyChanged += OnModelPropertyChanged;
        }

        public async Task Load()
        {
            // Each pair runs concurrently; the second pair starts only after the first completes.
            var (meta, updatedCount) = await TaskUtils.WhenAll(_wizardConnectorRepository.GetMetadata(), _wizardConnectorRepository.GetUpdatedCount());
            var (all, newCount) = await TaskUtils.WhenAll(_wizardConnectorRepository.GetTotalSuitsCount(), _wizardConnectorRepository.GetNewCount());

            Model.CategoryFilters = new ObservableCollection<UIFilterModel>(meta.Categories.Select(c => new UIFilterModel() { Name = c.Name, Count = c.Suites }));
            Model.AllFilter.Count = all;
            Model.NewFilter.Count = newCount;
            Model.UpdatesFilter.Count = updatedCount;

            // A non-empty FiltereredStart preselects Updates.
            if (!string.IsNullOrEmpty(WizardConnectorRepository.FiltereredStart))
            {
                Filter = new BaseFilter(FilterType.Updates);
            }
        }

        public async Task Reload()
        {
            // Detached while the selection is restored, so the assignments below neither raise
            // FilterChanged nor overwrite Filter and Search from a half-restored model.
            Model.PropertyChanged -= OnModelPropertyChanged;
            try
            {

            // Captured before Load, which may replace Filter with Updates.
            var filter = Filter;
            var search = Search;

            await Load();

            // Match takes handlers in the order category, All, New, Updates; a category missing
            // from the reloaded list leaves nothing selected.
            Model.SelectedCategoryFilter = filter?.Match<UIFilterModel>(
                cf => Model.CategoryFilters.FirstOrDefault(x => x.Name == cf.Name),
                _ => null,
                _ => null,
                _ => null);
            Model.SelectedStaticFilter = filter?.Match<UIFilterModel>(
                _ => null,
                _ => Model.AllFilter,
                _ => Model.NewFilter,
                _ => Model.UpdatesFilter);

            Model.Search = search;
            }
            finally
            {
                Model.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to the selected filter or to Search raises FilterChanged.
            if (e.PropertyName == nameof(UIFiltersModel.SelectedFilter) ||
                e.PropertyName == nameof(UIFiltersModel.Search))
            {
                OnModelFilterChanged();
            }
        }

        private void OnModelFilterChanged()
        {
            Search = Model.Search;

            // Any non-null search, even an empty one, clears the filter. Static filters are
            // matched by reference; any other selection becomes a category filter by name.
            Filter = Search != null
                ? null
                : Model.SelectedFilter == Model.NewFilter
                ? new BaseFilter(FilterType.New)
                : Model.SelectedFilter == Model.UpdatesFilter
                ? new BaseFilter(FilterType.Updates)
                : Model.SelectedFilter == Model.AllFilter
                ? new BaseFilter(FilterType.All)
                : Model.SelectedFilter is null
                ? null
                : new CategoriesFilter(Model.SelectedFilter.Name);

            FilterChanged?.Invoke(this, new EventArgs());
        }
    }
}
