using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Button
{
    public partial class UIButtonParameterView : UserControl
    {
        public UIButtonParameterView()
        {
            InitializeComponent();
        }
    }
}
