using System.Windows;

namespace SeoToolsUI.RefEdit
{
    public partial class UIRefEditWindow : Window
    {
        public UIRefEditWindow()
        {
            InitializeComponent();
        }
    }
}
