using System;
using System.Windows.Input;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// A message window: a title with an icon, lines of header and text, optional details, and
    /// extra buttons at the bottom. All values are set before the window is built.
    /// </summary>
    public class UIAlertModel
    {
        public enum Icons { Info, Warn, Error }

        public class InfoItem
        {
            public string Header { get; set; }
            public string Info { get; set; }
        }

        public class FooterCommand
        {
            public string Title { get; set; }
            public ICommand Command { get; set; }
        }

        public string WindowTitle { get; set; }
        public string Title { get; set; }
        public Icons Icon { get; set; }
        public InfoItem[] InfoItems { get; set; }
        public InfoItem[] DetailedInfoItems { get; set; }
        public FooterCommand[] FooterCommands { get; set; }

        /// <summary>Opens a web address shown in the window (the caller supplies the browser).</summary>
        public Action<string> OpenWebsite { get; set; }
    }
}
