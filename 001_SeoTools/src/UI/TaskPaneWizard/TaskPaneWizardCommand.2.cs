namespace SeoTools.UI.TaskPaneWizard
{
    /// <summary>
    /// Plain holder for a command's title, tooltip and handler. The setters store values as given,
    /// so any of them may be null.
    /// </summary>
    public class TaskPaneWizardCommand
    {
        private string _title;
        private string _helpTooltip;
        private CommandHandlerDelegate _commandHandler;

        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }

        public string HelpTooltip
        {
            get
            {
                return this._helpTooltip;
            }
            set
            {
                this._helpTooltip = value;
            }
        }

        /// <summary>
        /// Stays null until assigned, so callers must check it before invoking.
        /// </summary>
        public CommandHandlerDelegate CommandHandler
        {
            get
            {
                return this._commandHandler;
            }
            set
            {
                this._commandHandler = value;
            }
        }
    }
}
