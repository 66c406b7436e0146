using System.Windows;
using System.Windows.Navigation;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Shows the store page; after each page has loaded, Model.ValidatePurchase looks at it.
    /// </summary>
    public partial class UIPurchaseWindow : Window
    {
        private readonly UIPurchaseModel _model;

        public UIPurchaseWindow(UIPurchaseModel model)
        {
            InitializeComponent();
            DataContext = _model = model;
            Loaded += (s, e) => { if (!string.IsNullOrEmpty(model.StoreUrl)) Browser.Navigate(model.StoreUrl); };
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            _model.ValidatePurchase?.Invoke(Browser);
        }
    }
}
