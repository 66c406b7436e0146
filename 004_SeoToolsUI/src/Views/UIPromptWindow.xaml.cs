using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UIPromptWindow : Window
    {
        public UIPromptWindow(UIPromptModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
