using System.Collections.ObjectModel;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors.Filters
{
    /// <summary>
    /// The filters of the connector list: the fixed All, New and Updates filters, the categories
    /// and a search text. One filter is chosen at a time: choosing a category clears the fixed
    /// filter and the reverse, and SelectedFilter is the one chosen. Choosing a filter clears the
    /// search, and typing a search clears the filters; an empty search is null.
    /// </summary>
    public class UIFiltersModel : ViewModelBase
    {
        private ObservableCollection<UIFilterModel> _categoryFilters;
        private UIFilterModel _selectedCategoryFilter, _selectedStaticFilter;
        private string _search;

        public UIFiltersModel()
        {
            StaticFilters = new ObservableCollection<UIFilterModel> { AllFilter, NewFilter, UpdatesFilter };
        }

        public UIFilterModel AllFilter { get; } = new UIFilterModel { Name = "All" };
        public UIFilterModel NewFilter { get; } = new UIFilterModel { Name = "New" };
        public UIFilterModel UpdatesFilter { get; } = new UIFilterModel { Name = "Updates" };
        public ObservableCollection<UIFilterModel> StaticFilters { get; }

        public ObservableCollection<UIFilterModel> CategoryFilters { get { return _categoryFilters; } set { Set(ref _categoryFilters, value); } }

        public UIFilterModel SelectedFilter => _selectedStaticFilter ?? _selectedCategoryFilter;

        public UIFilterModel SelectedCategoryFilter
        {
            get { return _selectedCategoryFilter; }
            set
            {
                if (!Set(ref _selectedCategoryFilter, value)) return;
                if (value != null)
                {
                    Set(ref _selectedStaticFilter, null, nameof(SelectedStaticFilter));
                    Set(ref _search, null, nameof(Search));
                }
                OnPropertyChanged(nameof(SelectedFilter));
            }
        }

        public UIFilterModel SelectedStaticFilter
        {
            get { return _selectedStaticFilter; }
            set
            {
                if (!Set(ref _selectedStaticFilter, value)) return;
                if (value != null)
                {
                    Set(ref _selectedCategoryFilter, null, nameof(SelectedCategoryFilter));
                    Set(ref _search, null, nameof(Search));
                }
                OnPropertyChanged(nameof(SelectedFilter));
            }
        }

        public string Search
        {
            get { return _search; }
            set
            {
                if (string.IsNullOrEmpty(value)) value = null;
                if (!Set(ref _search, value)) return;
                if (value != null)
                {
                    Set(ref _selectedStaticFilter, null, nameof(SelectedStaticFilter));
                    Set(ref _selectedCategoryFilter, null, nameof(SelectedCategoryFilter));
                }
            }
        }
    }
}
