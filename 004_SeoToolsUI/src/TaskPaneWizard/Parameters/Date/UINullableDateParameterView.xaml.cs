using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    public partial class UINullableDateParameterView : UserControl
    {
        public UINullableDateParameterView()
        {
            InitializeComponent();
        }
    }
}
