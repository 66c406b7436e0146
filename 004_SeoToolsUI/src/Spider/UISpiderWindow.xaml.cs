using System.Windows;

namespace SeoToolsUI.Spider
{
    /// <summary>
    /// The spider setup window; the caller sets DataContext to a UISpiderModel.
    /// </summary>
    public partial class UISpiderWindow : Window
    {
        public UISpiderWindow()
        {
            InitializeComponent();
        }
    }
}
