using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIAlertWindow : Window
    {
        public UIAlertWindow(UIAlertModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        /// <summary>
        /// A footer button closes the alert; its own command runs right after this handler.
        /// </summary>
        private void FooterButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
