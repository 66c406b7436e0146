using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>
    /// The HTTP settings window: flags, request method/content type/encodings, authentication,
    /// the random pause between requests, proxies, headers and form fields. The Is*Enabled flags
    /// say which of the flags the calling function supports. RequestFormChanged is raised when
    /// form rows are added, removed or replaced.
    /// </summary>
    public class UIHttpSettingsModel : ViewModelBase
    {
        private bool _cache, _showStatusbar, _readable, _failOnHttpError, _collectCookies;
        private string _requestMethod, _requestContentType, _requestEncoding, _responseEncoding;
        private string _authenticateUser, _authenticatePassword;
        private int _randomRequestIntervalFrom, _randomRequestIntervalTo;
        private object _randomRequestIntervalOption;
        private ObservableCollection<UIProxyModel> _proxies;
        private ObservableCollection<UIRequestHeaderModel> _requestHeaders;
        private ObservableCollection<UIRequestFormModel> _requestForm;

        public UIHttpSettingsModel(ICommand save, ICommand cancel, ICommand saveSettings, ICommand loadFromFile,
            ICommand reset, ICommand addProxies, ICommand openHelp, ICommand adjustRandomRequestInterval,
            ICommand openProxySettings)
        {
            _SaveCommand = save;
            _CancelCommand = cancel;
            _SaveSettingsCommand = saveSettings;
            _LoadFromFileCommand = loadFromFile;
            _ResetCommand = reset;
            _AddProxiesCommand = addProxies;
            _OpenHelpCommand = openHelp;
            _AdjustRandomRequestIntervalCommand = adjustRandomRequestInterval;
            _OpenProxySettingsCommand = openProxySettings;
        }

        public ICommand _SaveCommand { get; }
        public ICommand _CancelCommand { get; }
        public ICommand _SaveSettingsCommand { get; }
        public ICommand _LoadFromFileCommand { get; }
        public ICommand _ResetCommand { get; }
        public ICommand _AddProxiesCommand { get; }
        public ICommand _OpenHelpCommand { get; }
        /// <summary>Run with "up" when From changed and "down" when To changed, to keep From &lt;= To.</summary>
        public ICommand _AdjustRandomRequestIntervalCommand { get; }
        public ICommand _OpenProxySettingsCommand { get; }

        public event EventHandler RequestFormChanged;

        public bool IsGlobal { get; set; }
        public bool IsReadableEnabled { get; set; }
        public bool IsCacheEnabled { get; set; }
        public bool IsShowStatusbarEnabled { get; set; }
        public bool IsFailOnHttpErrorEnabled { get; set; }
        public UIResultMode ResultMode { get; set; }

        /// <summary>When set, the settings are also saved under a name on OK.</summary>
        public bool SaveConfiguration { get; set; }

        public ObservableCollection<string> RequestMethods { get; set; }
        public ObservableCollection<string> RequestContentTypes { get; set; }
        public ObservableCollection<string> Encodings { get; set; }
        public ObservableCollection<UIPresetHeaderModel> PresetHeadersUserAgentBots { get; set; }
        public ObservableCollection<UIPresetHeaderModel> PresetHeadersUserAgentBrowsers { get; set; }
        public ObservableCollection<UIPresetHeaderModel> PresetHeadersUserAgentDevices { get; set; }

        /// <summary>The proxy of the store connection, edited through _OpenProxySettingsCommand.</summary>
        public SeoToolsUI.ViewModels.UIProxyModel ProxySettings { get; set; }

        public bool Cache { get { return _cache; } set { Set(ref _cache, value); } }
        public bool ShowStatusbar { get { return _showStatusbar; } set { Set(ref _showStatusbar, value); } }
        public bool Readable { get { return _readable; } set { Set(ref _readable, value); } }
        public bool FailOnHttpError { get { return _failOnHttpError; } set { Set(ref _failOnHttpError, value); } }
        public bool CollectCookies { get { return _collectCookies; } set { Set(ref _collectCookies, value); } }
        public string RequestMethod { get { return _requestMethod; } set { Set(ref _requestMethod, value); } }
        public string RequestContentType { get { return _requestContentType; } set { Set(ref _requestContentType, value); } }
        public string RequestEncoding { get { return _requestEncoding; } set { Set(ref _requestEncoding, value); } }
        public string ResponseEncoding { get { return _responseEncoding; } set { Set(ref _responseEncoding, value); } }
        public string AuthenticateUser { get { return _authenticateUser; } set { Set(ref _authenticateUser, value); } }
        public string AuthenticatePassword { get { return _authenticatePassword; } set { Set(ref _authenticatePassword, value); } }

        /// <summary>Shortest random pause between requests (ms).</summary>
        public int RandomRequestIntervalFrom
        {
            get { return _randomRequestIntervalFrom; }
            set { if (Set(ref _randomRequestIntervalFrom, value)) _AdjustRandomRequestIntervalCommand?.Execute("up"); }
        }

        /// <summary>Longest random pause between requests (ms).</summary>
        public int RandomRequestIntervalTo
        {
            get { return _randomRequestIntervalTo; }
            set { if (Set(ref _randomRequestIntervalTo, value)) _AdjustRandomRequestIntervalCommand?.Execute("down"); }
        }

        /// <summary>
        /// Whether the pause applies per host, domain or URL. Holds the add-in's own enum value
        /// (HttpSettings.IntervalBetweenRequestsIfSameOptions), which this assembly cannot name,
        /// hence dynamic; RandomRequestIntervalOptions lists the values of that enum.
        /// </summary>
        public dynamic RandomRequestIntervalOption
        {
            get { return _randomRequestIntervalOption; }
            set
            {
                if (Set(ref _randomRequestIntervalOption, (object)value))
                    OnPropertyChanged(nameof(RandomRequestIntervalOptions));
            }
        }

        public IEnumerable RandomRequestIntervalOptions =>
            _randomRequestIntervalOption == null ? null : Enum.GetValues(_randomRequestIntervalOption.GetType());

        public ObservableCollection<UIProxyModel> Proxies { get { return _proxies; } set { Set(ref _proxies, value); } }
        public ObservableCollection<UIRequestHeaderModel> RequestHeaders { get { return _requestHeaders; } set { Set(ref _requestHeaders, value); } }

        public ObservableCollection<UIRequestFormModel> RequestForm
        {
            get { return _requestForm; }
            set
            {
                if (value == _requestForm) return;
                if (_requestForm != null) _requestForm.CollectionChanged -= OnRequestFormCollectionChanged;
                Set(ref _requestForm, value);
                if (_requestForm != null) _requestForm.CollectionChanged += OnRequestFormCollectionChanged;
                RequestFormChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnRequestFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RequestFormChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
