/*
 * Describes one wizard button: its label, its tooltip and the handler run on click.
 */
namespace SeoTools.UI.TaskPaneWizard
{
    public class TaskPaneWizardCommand
    {
        public string Title { get; set; }
        public string HelpTooltip { get; set; }

        public CommandHandlerDelegate CommandHandler { get; set; }
    }
}
