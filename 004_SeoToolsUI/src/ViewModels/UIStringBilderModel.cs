using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The string generator: the column headers of the selection (usable as variables), the
    /// template, and the rendered output.
    /// </summary>
    public class UIStringBilderModel : ViewModelBase
    {
        private string[] _headers;
        private string _template;
        private string _output;

        public string[] Headers { get { return _headers; } set { Set(ref _headers, value); } }
        public string Template { get { return _template; } set { Set(ref _template, value); } }
        public string Output { get { return _output; } set { Set(ref _output, value); } }

        public ICommand Load { get; set; }
        public ICommand Save { get; set; }
        public ICommand Render { get; set; }
        public ICommand CopyToClipboard { get; set; }
    }
}
