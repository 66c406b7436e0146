using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Spider.Modes
{
    /// <summary>
    /// Spider mode: the start URL, the optional limits on pages and depth, whether external links
    /// are skipped, and the commands that edit the include and exclude URL filters.
    /// </summary>
    public class UISpiderMode : ViewModelBase
    {
        private string _url;
        private bool _isLimitSearchTotalEnabled, _isLimitSearchDepthEnabled, _areExternalLinksIgnored;
        private int _limitSearchTotal, _limitSearchDepth;

        public UISpiderMode(ICommand includeLinks, ICommand excludeLinks)
        {
            _IncludeLinksCommand = includeLinks;
            _ExcludeLinksCommand = excludeLinks;
        }

        public ICommand _IncludeLinksCommand { get; }
        public ICommand _ExcludeLinksCommand { get; }

        public string Url { get { return _url; } set { Set(ref _url, value); } }
        public bool IsLimitSearchTotalEnabled { get { return _isLimitSearchTotalEnabled; } set { Set(ref _isLimitSearchTotalEnabled, value); } }
        public int LimitSearchTotal { get { return _limitSearchTotal; } set { Set(ref _limitSearchTotal, value); } }
        public bool IsLimitSearchDepthEnabled { get { return _isLimitSearchDepthEnabled; } set { Set(ref _isLimitSearchDepthEnabled, value); } }
        public int LimitSearchDepth { get { return _limitSearchDepth; } set { Set(ref _limitSearchDepth, value); } }
        public bool AreExternalLinksIgnored { get { return _areExternalLinksIgnored; } set { Set(ref _areExternalLinksIgnored, value); } }
    }
}
