using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UITextWindow : Window
    {
        public UITextWindow(UITextModel model)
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
