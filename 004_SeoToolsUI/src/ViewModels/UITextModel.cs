using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    /// <summary>A multi-line text to edit, with a title and a description.</summary>
    public class UITextModel : ViewModelBase
    {
        private string _text;

        public string Title { get; set; }
        public string Description { get; set; }
        public string Text { get { return _text; } set { Set(ref _text, value); } }
    }
}
