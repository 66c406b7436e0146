using System.Windows;

namespace SeoToolsUI.Connectors
{
    public partial class UIRestConnectorDebuggerWindow : Window
    {
        public UIRestConnectorDebuggerWindow()
        {
            InitializeComponent();
        }
    }
}
