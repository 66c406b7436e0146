using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;

namespace SeoToolsUI.TaskPaneWizard.Settings
{
    /// <summary>
    /// A settings dialog made of wizard parameters, with an optional error text and help link.
    /// </summary>
    public class UISettingsModel
    {
        public UISettingsModel(ICommand save, ICommand cancel)
        {
            _SaveCommand = save;
            _CancelCommand = cancel;
        }

        public ICommand _SaveCommand { get; }
        public ICommand _CancelCommand { get; }

        public string Title { get; set; }
        public bool HasError { get; set; }
        public string Error { get; set; }
        public bool HasHelpLink { get; set; }
        public UILinkViewModel HelpLink { get; set; }
        public ObservableCollection<UIParameterModel> Parameters { get; set; }
    }
}
