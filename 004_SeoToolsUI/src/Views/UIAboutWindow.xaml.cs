using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIAboutWindow : Window
    {
        public UIAboutWindow(UIAboutModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
