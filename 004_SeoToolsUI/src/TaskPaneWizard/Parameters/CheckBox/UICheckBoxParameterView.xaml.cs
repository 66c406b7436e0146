using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.CheckBox
{
    public partial class UICheckBoxParameterView : UserControl
    {
        public UICheckBoxParameterView()
        {
            InitializeComponent();
        }
    }
}
