using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIStringBuilderWindow : Window
    {
        public UIStringBuilderWindow(UIStringBilderModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
