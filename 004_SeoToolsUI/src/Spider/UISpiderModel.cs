using System.Windows.Input;
using SeoToolsUI.MVVM;
using SeoToolsUI.Spider.Columns;
using SeoToolsUI.Spider.Modes;

namespace SeoToolsUI.Spider
{
    /// <summary>
    /// The spider window: the report name, the selected mode with the inputs of each mode, the
    /// chosen columns and whether the setup is also saved under its report name when the crawl
    /// starts. Changing Mode re-queries the commands, which are enabled only in their own mode.
    /// </summary>
    public class UISpiderModel : ViewModelBase
    {
        private string _reportName;
        private global::SeoToolsUI.Spider.SpiderMode _mode;
        private bool _saveConfiguration;
        private UISpiderColumns _columns;

        public UISpiderModel(ICommand generate, ICommand cancel, ICommand httpSettings, ICommand save, ICommand load, ICommand reset)
        {
            _GenerateCommand = generate;
            _CancelCommand = cancel;
            _HttpSettingsCommand = httpSettings;
            _SaveCommand = save;
            _LoadCommand = load;
            _ResetCommand = reset;
        }

        public ICommand _GenerateCommand { get; }
        public ICommand _CancelCommand { get; }
        public ICommand _HttpSettingsCommand { get; }
        public ICommand _SaveCommand { get; }
        public ICommand _LoadCommand { get; }
        public ICommand _ResetCommand { get; }

        public UISpiderMode SpiderMode { get; set; }
        public UIListMode ListMode { get; set; }
        public UIWorkbookMode WorkbookMode { get; set; }

        public UISpiderColumns Columns { get { return _columns; } set { Set(ref _columns, value); } }
        public string ReportName { get { return _reportName; } set { Set(ref _reportName, value); } }
        public bool SaveConfiguration { get { return _saveConfiguration; } set { Set(ref _saveConfiguration, value); } }

        public global::SeoToolsUI.Spider.SpiderMode Mode
        {
            get { return _mode; }
            set
            {
                if (Set(ref _mode, value))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }
    }
}
