using System.Windows;

namespace SeoToolsUI.TaskPaneWizard.Settings
{
    public partial class UISettingsWindow : Window
    {
        public UISettingsWindow()
        {
            InitializeComponent();
        }
    }
}
