using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors
{
    /// <summary>
    /// The Razor template editor: Render renders Razor into Result.
    /// </summary>
    public class UIRazorEditorModel : ViewModelBase
    {
        private string _razor, _result;

        public ICommand Render { get; set; }

        public string Razor { get { return _razor; } set { Set(ref _razor, value); } }
        public string Result { get { return _result; } set { Set(ref _result, value); } }
    }
}
