using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The about window: version, links, the libraries used, and the memory and cache figures
    /// that _ClearCache refreshes.
    /// </summary>
    public class UIAboutModel : ViewModelBase
    {
        private string _memoryUsage;
        private int _cachedSize;

        public UIAboutModel(ICommand clearCache)
        {
            _ClearCache = clearCache;
        }

        public ICommand _ClearCache { get; }

        public string Version { get; set; }
        public ObservableCollection<UILinkViewModel> ThirdPartySoftware { get; set; }
        public UILinkViewModel Email { get; set; }
        public UILinkViewModel Twitter { get; set; }
        public UILinkViewModel HomePage { get; set; }
        public UILinkViewModel ConfigFile { get; set; }

        public string MemoryUsage { get { return _memoryUsage; } set { Set(ref _memoryUsage, value); } }

        /// <summary>Number of cached URLs.</summary>
        public int CachedSize { get { return _cachedSize; } set { Set(ref _cachedSize, value); } }
    }
}
