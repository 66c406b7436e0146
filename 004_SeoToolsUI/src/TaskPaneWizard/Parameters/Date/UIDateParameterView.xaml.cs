/*
 * WPF user control code-behind whose constructor only loads the layout defined in its XAML markup.
 */
using System.Windows.Controls;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// Interaction logic for UIDateParameterView.xaml
    /// </summary>
    public partial class UIDateParameterView : UserControl
    {
        public UIDateParameterView()
        {
            // Without this call the markup's elements are never created.
            this.InitializeComponent();
        }
    }
}
