using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UISelectDialogWindow : Window
    {
        public UISelectDialogWindow(UISelectDialogModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
