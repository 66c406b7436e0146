using System;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// A web sign-in: the window opens Url and then reports each page it reaches through Url and
    /// PageTitle, so the caller can read the token from them.
    /// </summary>
    public class UIOAuthLoginModel : ViewModelBase
    {
        private Uri _url;
        private string _pageTitle;

        public string Title { get; set; }
        public Uri Url { get { return _url; } set { Set(ref _url, value); } }
        public string PageTitle { get { return _pageTitle; } set { Set(ref _pageTitle, value); } }
    }
}
