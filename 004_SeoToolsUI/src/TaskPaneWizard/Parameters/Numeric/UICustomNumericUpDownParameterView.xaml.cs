using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Numeric
{
    public partial class UICustomNumericUpDownParameterView : UserControl
    {
        public UICustomNumericUpDownParameterView()
        {
            InitializeComponent();
        }
    }
}
