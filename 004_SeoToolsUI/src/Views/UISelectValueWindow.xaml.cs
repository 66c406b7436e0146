using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SeoToolsUI.ViewModels.UISelectValue;

namespace SeoToolsUI.Views
{
    public partial class UISelectValueWindow : Window
    {
        public UISelectValueWindow()
        {
            InitializeComponent();
        }

        /// <summary>A double click on a row chooses it (runs the row's _SelectCommand).</summary>
        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as ListViewItem)?.DataContext as UISelectItemModel;
            if (item?._SelectCommand != null && item._SelectCommand.CanExecute(null))
                item._SelectCommand.Execute(null);
        }
    }
}
