using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;

namespace SeoToolsUI.Connectors.SuiteDetails
{
    /// <summary>
    /// The chosen suite: its name, author, documentation and source links, its versions and the
    /// commands that install the selected version, update to the latest and remove it.
    /// UninstallButtonAppearance is the Visibility of the remove button as text ("Visible" or
    /// "Collapsed").
    /// </summary>
    public class UISuiteDetailsModel : ViewModelBase
    {
        private string _title, _uninstallButtonAppearance = "Visible";
        private UILinkViewModel _author, _documentation, _source;
        private ObservableCollection<UISuiteVersionModel> _versions;
        private UISuiteVersionModel _selectedVersion;

        public ICommand Install { get; set; }
        public ICommand Update { get; set; }
        public ICommand Remove { get; set; }

        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public UILinkViewModel Author { get { return _author; } set { Set(ref _author, value); } }
        public UILinkViewModel Documentation { get { return _documentation; } set { Set(ref _documentation, value); } }
        public UILinkViewModel Source { get { return _source; } set { Set(ref _source, value); } }
        public ObservableCollection<UISuiteVersionModel> Versions { get { return _versions; } set { Set(ref _versions, value); } }
        public UISuiteVersionModel SelectedVersion { get { return _selectedVersion; } set { Set(ref _selectedVersion, value); } }
        public string UninstallButtonAppearance { get { return _uninstallButtonAppearance; } set { Set(ref _uninstallButtonAppearance, value); } }
    }
}
