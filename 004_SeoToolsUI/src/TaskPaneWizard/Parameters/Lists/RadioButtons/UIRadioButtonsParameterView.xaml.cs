using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.RadioButtons
{
    public partial class UIRadioButtonsParameterView : UserControl
    {
        public UIRadioButtonsParameterView()
        {
            InitializeComponent();
        }
    }
}
