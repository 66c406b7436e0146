using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    public partial class UIDateIntervalParameterView : UserControl
    {
        public UIDateIntervalParameterView()
        {
            InitializeComponent();
        }
    }
}
