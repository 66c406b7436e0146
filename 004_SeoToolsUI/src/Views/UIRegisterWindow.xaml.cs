using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>Model.Close (when set) runs once the window has closed.</summary>
    public partial class UIRegisterWindow : Window
    {
        public UIRegisterWindow(UIRegisterModel model)
        {
            InitializeComponent();
            DataContext = model;
            Closed += (s, e) =>
            {
                if (model.Close != null && model.Close.CanExecute(null)) model.Close.Execute(null);
            };
        }
    }
}
