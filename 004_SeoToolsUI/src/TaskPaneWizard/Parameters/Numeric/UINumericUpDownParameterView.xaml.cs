using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Numeric
{
    public partial class UINumericUpDownParameterView : UserControl
    {
        public UINumericUpDownParameterView()
        {
            InitializeComponent();
        }
    }
}
