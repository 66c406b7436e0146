using System;

namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// The ViewIdentifier of the wizard view left and of the one chosen (null when none).
    /// </summary>
    public class CurrentWizardViewChangedEventArgs : EventArgs
    {
        public CurrentWizardViewChangedEventArgs(string oldViewIdentifier, string newViewIdentifier)
        {
            OldViewIdentifier = oldViewIdentifier;
            NewViewIdentifier = newViewIdentifier;
        }

        public string OldViewIdentifier { get; }
        public string NewViewIdentifier { get; }
    }
}
