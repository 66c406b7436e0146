using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    public partial class UITldEditorWindow : Window
    {
        public UITldEditorWindow(UITldEditorModel model)
        {
            InitializeComponent();
            DataContext = model;
        }
    }
}
