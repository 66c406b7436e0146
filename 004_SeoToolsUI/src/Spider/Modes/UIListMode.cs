using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Spider.Modes
{
    /// <summary>
    /// List mode: the path of a file with one URL per line, picked through _BrowseCommand.
    /// </summary>
    public class UIListMode : ViewModelBase
    {
        private string _listPath;

        public UIListMode(ICommand browse)
        {
            _BrowseCommand = browse;
        }

        public ICommand _BrowseCommand { get; }

        public string ListPath { get { return _listPath; } set { Set(ref _listPath, value); } }
    }
}
