using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIConvertFormulasWindow : Window
    {
        public UIConvertFormulasWindow(UIConvertFormulasModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
