using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;

namespace SeoToolsUI.TaskPaneWizard.Parameters
{
    /// <summary>
    /// What every wizard parameter shows: its title, whether it must be filled in and the help
    /// link (shown only when HasHelpLink). Subclasses add the value of their kind of input.
    /// </summary>
    public abstract class UIParameterModel : ViewModelBase
    {
        private string _title;
        private bool _hasHelpLink, _required;
        private UILinkViewModel _helpLink;

        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public bool HasHelpLink { get { return _hasHelpLink; } set { Set(ref _hasHelpLink, value); } }
        public UILinkViewModel HelpLink { get { return _helpLink; } set { Set(ref _helpLink, value); } }
        public bool Required { get { return _required; } set { Set(ref _required, value); } }
    }
}
