using System.Windows.Input;
using SeoToolsUI.Connectors.Filters;
using SeoToolsUI.Connectors.SuiteDetails;
using SeoToolsUI.Connectors.Suites;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors
{
    /// <summary>
    /// The connector manager: filters, suite list and details of the chosen suite, the total
    /// number of suites, and whether it is loading.
    /// </summary>
    public class UIConnectorsModel : ViewModelBase
    {
        private bool _isLoading;
        private int _totalCount;

        public UIFiltersModel Filters { get; set; }
        public UISuitesModel Suites { get; set; }
        public UISuiteDetailsModel SuiteDetails { get; set; }
        public ICommand Close { get; set; }
        public ICommand MissingConnectorCommand { get; set; }

        public bool IsLoading { get { return _isLoading; } set { Set(ref _isLoading, value); } }
        public int TotalCount { get { return _totalCount; } set { Set(ref _totalCount, value); } }
    }
}
