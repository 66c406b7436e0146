using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public partial class UIGroupedComboBoxParameterView : UserControl
    {
        public UIGroupedComboBoxParameterView()
        {
            InitializeComponent();
        }
    }
}
