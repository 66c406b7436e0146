using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Its DataContext is a UIOAuthLoginModel, set by the caller. Opens Model.Url once shown,
    /// then writes each loaded page's address and title back into the model.
    /// </summary>
    public partial class UIOAuthLoginWindow : Window
    {
        public UIOAuthLoginWindow()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                if (DataContext is UIOAuthLoginModel model && model.Url != null) Browser.Navigate(model.Url);
            };
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (!(DataContext is UIOAuthLoginModel model)) return;
            model.PageTitle = GetDocumentTitle();
            model.Url = e.Uri;
        }

        /// <summary>The title of the loaded HTML document (a COM object, read through IDispatch).</summary>
        private string GetDocumentTitle()
        {
            var document = Browser.Document;
            try
            {
                return document?.GetType().InvokeMember("title", BindingFlags.GetProperty, null, document, null) as string;
            }
            catch
            {
                return null;
            }
        }
    }
}
