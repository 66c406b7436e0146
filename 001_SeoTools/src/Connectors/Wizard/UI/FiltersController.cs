/*
 * Keeps the wizard's filter panel in sync with the repository and turns the user's selection into
 * the current filter and search term. Load fills the category, all, new and updated counts. After
 * that, each change to the model's selected filter or search text recomputes Filter and Search and
 * raises FilterChanged. Reload refreshes the counts but keeps the current selection, detaching the
 * property handler while it rebuilds so that restoring the selection does not raise FilterChanged.
 */
using SeoTools.Utils;
using SeoToolsConnectorApi.Common;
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
        private readonly IWizardConnectorRepository _repository;
        public UIFiltersModel Model { get; }
        public BaseFilter Filter { get; private set; }
        public string Search { get; private set; }
        public event EventHandler FilterChanged;

        public FiltersController(IWizardConnectorRepository repository)
        {

            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            Model = new UIFiltersModel();
            Model.PropertyChanged += OnModelPropertyChanged;
        }

        public async Task Load()
        {
            // Metadata and the updated count are awaited as one pair, then the total and new
            // counts as a second pair.
            var (metadata, updated) = await TaskUtils.WhenAll(
                _repository.GetMetadata(),
                _repository.GetUpdatedCount()
            );
            var (all, newSuites) = await TaskUtils.WhenAll(
                _repository.GetTotalSuitsCount(),
                _repository.GetNewCount()
            );

            Model.CategoryFilters = new ObservableCollection<UIFilterModel>(metadata.Categories.Select(
                c => new UIFilterModel
                {
                    Name = c.Name,
                    Count = c.Suites
                }
            ));
            Model.AllFilter.Count = all;
            Model.NewFilter.Count = newSuites;
            Model.UpdatesFilter.Count = updated;

            // When the repository has a pending start target, Filter starts on updates. The
            // model's selection is not touched, so FilterChanged is not raised.
            if (!string.IsNullOrEmpty(WizardConnectorRepository.FiltereredStart))
            {
                Filter = new BaseFilter(FilterType.Updates);
            }
        }

        public async Task Reload()
        {
            Model.PropertyChanged -= OnModelPropertyChanged;
            try
            {
            var curFilter = Filter;
            var curSearch = Search;
            await Load();
            // Load replaced the category models, so a category selection is restored by name; a
            // category that no longer exists leaves nothing selected.
            Model.SelectedCategoryFilter = curFilter?.Match<UIFilterModel>(
                category => Model.CategoryFilters.FirstOrDefault(c => c.Name == category.Name),
                all => null,
                newF => null,
                updates => null
            );
            // The static filter models are the same objects across loads, because Load only
            // updates their counts, so the saved kind maps straight back to them.
            Model.SelectedStaticFilter = curFilter?.Match<UIFilterModel>(
                category => null,
                all => Model.AllFilter,
                newF  => Model.NewFilter,
                updates => Model.UpdatesFilter );
            // Search is restored last, still with the handler detached, so none of these
            // assignments re-enter OnFilterChanged.
            Model.Search = curSearch;
            }
            finally
            {
                Model.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Model.SelectedFilter) || e.PropertyName == nameof(Model.Search))
            {
                OnFilterChanged();
            }
        }

        private void OnFilterChanged()
        {
            Search = Model.Search;
            // A non-null search overrides any selected filter, so Filter becomes null; an empty
            // string still counts as a search here.
            if (Search != null)
            {
                Filter = null;
            }
            else if (Model.SelectedFilter == Model.UpdatesFilter)
            {
                Filter = new BaseFilter(FilterType.Updates);
            }
            else if (Model.SelectedFilter == Model.NewFilter)
            {
                Filter = new BaseFilter(FilterType.New);
            } 
            else if (Model.SelectedFilter == Model.AllFilter)
            {
                Filter = new BaseFilter(FilterType.All);
            }
            else if (Model.SelectedFilter != null)
            {
                // Any other non-null selection is treated as a category and filtered by its
                // display name.
                Filter = new CategoriesFilter(Model.SelectedFilter.Name);               
            }
            else
            {
                Filter = null;
            }
            FilterChanged?.Invoke(this, new EventArgs());
        }
    }
}
