using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public partial class UIComboBoxParameterView : UserControl
    {
        public UIComboBoxParameterView()
        {
            InitializeComponent();
        }
    }
}
