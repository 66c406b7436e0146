using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors.Suites
{
    /// <summary>
    /// The list of connector suites for the chosen filter (Category is its caption), narrowed by
    /// SuiteFilter to all, installed or not installed suites. Load fetches more suites when
    /// HasMoreSuites; IsReloading and LoadingMoreSuites are set while suites are fetched.
    /// </summary>
    public class UISuitesModel : ViewModelBase
    {
        public enum SuiteFilters
        {
            All,
            Installed,
            NotInstalled
        }

        private ObservableCollection<UISuiteModel> _suites = new ObservableCollection<UISuiteModel>();
        private UISuiteModel _selectedSuite;
        private SuiteFilters _suiteFilter;
        private string _category, _suitesInstalledLabel, _suitesNonInstalledLabel;
        private bool _isReloading, _loadingMoreSuites, _hasMoreSuites;

        public ICommand Load { get; set; }

        public ObservableCollection<UISuiteModel> Suites { get { return _suites; } set { Set(ref _suites, value); } }
        public UISuiteModel SelectedSuite { get { return _selectedSuite; } set { Set(ref _selectedSuite, value); } }
        public SuiteFilters SuiteFilter { get { return _suiteFilter; } set { Set(ref _suiteFilter, value); } }
        public string Category { get { return _category; } set { Set(ref _category, value); } }
        public string SuitesInstalledLabel { get { return _suitesInstalledLabel; } set { Set(ref _suitesInstalledLabel, value); } }
        public string SuitesNonInstalledLabel { get { return _suitesNonInstalledLabel; } set { Set(ref _suitesNonInstalledLabel, value); } }
        public bool IsReloading { get { return _isReloading; } set { Set(ref _isReloading, value); } }
        public bool LoadingMoreSuites { get { return _loadingMoreSuites; } set { Set(ref _loadingMoreSuites, value); } }
        public bool HasMoreSuites { get { return _hasMoreSuites; } set { Set(ref _hasMoreSuites, value); } }
    }
}
