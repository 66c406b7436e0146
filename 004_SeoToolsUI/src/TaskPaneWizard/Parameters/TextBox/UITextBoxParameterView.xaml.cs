using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.TextBox
{
    public partial class UITextBoxParameterView : UserControl
    {
        public UITextBoxParameterView()
        {
            InitializeComponent();
        }
    }
}
