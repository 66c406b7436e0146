using System;
using System.Windows.Controls;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// The store page shown in the purchase window; ValidatePurchase is handed the browser after
    /// each page has loaded.
    /// </summary>
    public class UIPurchaseModel
    {
        public string StoreUrl { get; set; }
        public Action<WebBrowser> ValidatePurchase { get; set; }
    }
}
