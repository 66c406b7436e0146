using System.Collections.ObjectModel;
using System.Windows.Input;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// A one-line prompt. UpdateIfValues, when given, lists existing names the user may pick to
    /// overwrite instead of typing a new one.
    /// </summary>
    public class UIPromptModel
    {
        public UIPromptModel(ICommand ok, ICommand cancel)
        {
            _OkCommand = ok;
            _CancelCommand = cancel;
        }

        public ICommand _OkCommand { get; }
        public ICommand _CancelCommand { get; }

        public string Title { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public ObservableCollection<string> UpdateIfValues { get; set; }
    }
}
