using System.Windows;

namespace SeoToolsUI.Connectors
{
    public partial class UIRazorEditorWindow : Window
    {
        public UIRazorEditorWindow()
        {
            InitializeComponent();
        }
    }
}
