using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public partial class UIGroupedComboBoxCustomValueParameterView : UserControl
    {
        public UIGroupedComboBoxCustomValueParameterView()
        {
            InitializeComponent();
        }
    }
}
