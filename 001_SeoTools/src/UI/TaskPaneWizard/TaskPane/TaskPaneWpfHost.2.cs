using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace SeoTools.UI.TaskPaneWizard.TaskPane
{
    /// <summary>
    /// Excel-DNA creates this control by type as task pane content, so it must be COM-visible.
    /// </summary>
    [ComVisible(true)]
    public class TaskPaneWpfHost : UserControl
    {
        private readonly ElementHost _host;
        private UIElement _content;

        public TaskPaneWpfHost()
        {
            var host = new ElementHost {Dock = DockStyle.Fill, TabStop = false};
            Controls.Add(host);

            _host = host;
        }


        /// <summary>
        /// Detaches the WPF element so it is not left inside the host when the pane is deleted.
        /// </summary>
        internal void RemoveContent()
        {
            _host.HostContainer.Children.Remove(_content);
        }


        public UIElement Content
        {
            get => _content;
            set
            {
                // Setting the same element again would add it to the host twice.
                if (Equals(_content, value))
                    return;

                _content = value;

                _host.HostContainer.Children.Add(_content);
            }
        }
    }
}
