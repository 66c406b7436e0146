using SeoToolsUI.MVVM;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists
{
    /// <summary>
    /// One choice of a list parameter, shown by Title.
    /// </summary>
    public class UIListParameterItem : ViewModelBase
    {
        private string _title;

        public string Title { get { return _title; } set { Set(ref _title, value); } }
    }
}
