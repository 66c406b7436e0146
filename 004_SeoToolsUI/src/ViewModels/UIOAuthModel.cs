using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The window shown while the user signs in in the web browser: a title and a progress
    /// message.
    /// </summary>
    public class UIOAuthModel : ViewModelBase
    {
        private string _message;

        public string Title { get; set; }
        public string Message { get { return _message; } set { Set(ref _message, value); } }
    }
}
