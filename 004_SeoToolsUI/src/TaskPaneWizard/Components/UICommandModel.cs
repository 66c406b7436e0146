using System.Windows.Input;

namespace SeoToolsUI.TaskPaneWizard.Components
{
    /// <summary>
    /// A command button of a wizard or wizard view: Text is its caption, Tooltip its hint.
    /// </summary>
    public class UICommandModel
    {
        public UICommandModel(ICommand command)
        {
            Command = command;
        }

        public ICommand Command { get; }

        public string Text { get; set; }
        public string Tooltip { get; set; }
    }
}
