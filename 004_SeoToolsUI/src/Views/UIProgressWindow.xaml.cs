using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIProgressWindow : Window
    {
        public UIProgressWindow(UIProgressModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
