using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
    public partial class UIItemsListBoxParameterView : UserControl
    {
        public UIItemsListBoxParameterView()
        {
            InitializeComponent();
        }
    }
}
