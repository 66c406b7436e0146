using System.Windows.Input;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Button
{
    /// <summary>
    /// A button parameter: Text is its caption, _SelectCommand runs when it is clicked.
    /// </summary>
    public class UIButtonParameterModel : UIParameterModel
    {
        private string _text;

        public UIButtonParameterModel(ICommand select)
        {
            _SelectCommand = select;
        }

        public ICommand _SelectCommand { get; }

        public string Text { get { return _text; } set { Set(ref _text, value); } }
    }
}
