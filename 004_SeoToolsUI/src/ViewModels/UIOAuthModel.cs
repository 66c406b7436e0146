using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The sign-in progress window: the suite's title and the message of the step under way.
    /// </summary>
    public class UIOAuthModel : ViewModelBase
    {
        private string _message;

        public string Title { get; set; }
        public string Message { get { return _message; } set { Set(ref _message, value); } }
    }
}
