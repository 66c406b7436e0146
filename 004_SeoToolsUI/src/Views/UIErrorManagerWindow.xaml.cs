using System.Windows;
using System.Windows.Controls;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIErrorManagerWindow : Window
    {
        public UIErrorManagerWindow(UIErrorManagerModel model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // A cell still being edited is written into its rule before the caller reads them.
            RulesGrid.CommitEdit(DataGridEditingUnit.Row, true);
            DialogResult = true;
        }
    }
}
