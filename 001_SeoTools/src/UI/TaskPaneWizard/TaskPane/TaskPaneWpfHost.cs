/*
 * Acts as the Windows Forms control that the Excel custom task pane instantiates by type, which is
 * why it is COM-visible. A docked ElementHost fills the control and carries the WPF content.
 * Content adds a new element to the host container, and DetachChild removes it again.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace SeoTools.UI.TaskPaneWizard.TaskPane
{
    [ComVisible(true)]
    public class TaskPaneWpfHost : UserControl
    {
        private readonly ElementHost _elementHost;
        private UIElement _content;

        public TaskPaneWpfHost()
        {
            _elementHost = new ElementHost()
            {
                Dock = DockStyle.Fill,
                TabStop = false
            };

            Controls.Add(_elementHost);
        }

        /// <summary>
        /// A WPF element can have only one parent, so the content must be removed before it can be
        /// placed in another host.
        /// </summary>
        internal void DetachChild() => _elementHost.HostContainer.Children.Remove(_content);

        public UIElement Content
        {
            get => _content;
            set
            {
                // Assigning the element already set does nothing, which avoids adding the same
                // child twice.
                if (Equals(_content, value))
                    return;

                _content = value;

                if (_content != null)
                    _elementHost.HostContainer.Children.Add(_content);
            }
        }
    }
}
