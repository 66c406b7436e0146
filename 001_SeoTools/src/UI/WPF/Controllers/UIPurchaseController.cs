/*
 * Hosts the store purchase page in a window and inspects the pages the browser reaches. When a
 * confirmation page shows a registered email and a license key in GUID form, both are passed to
 * the optional callback. The check is given to the model as ValidatePurchase and receives the
 * WebBrowser from whoever calls it. The controller only reads the page and never closes the window
 * itself.
 */
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using SeoTools.Tracking;
using SeoTools.Utils;
using System.Windows;
using System.Windows.Controls;
using HtmlAgilityPack;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIPurchaseController : IWindowController
    {
        private UIPurchaseWindow View { get; set; }

        private UIPurchaseModel Model { get; set; }

        private DidPurchaseDelegate DidPurchase { get; set; }

        /// <param name="didPurchase">Optional. Will be invoked when the customer has completed a purchase with success.</param>
        public UIPurchaseController(DidPurchaseDelegate didPurchase)
        {
            DidPurchase = didPurchase;

            Model = new UIPurchaseModel()
            {
                StoreUrl = SeoToolsConfig.STORE_PURCHASE_URL,
                ValidatePurchase = _ValidatePurchase,
            };

            View = new UIPurchaseWindow(Model);

            Tracker.UiOpened("purchase");
        }

        public System.Windows.Window GetWindow()
        {
            return View;
        }

        private void _ValidatePurchase(WebBrowser browser)
        {
            // Any page whose path does not end with the confirmation path (ignoring case) is
            // skipped, so intermediate store pages pass through untouched.
            if (!browser.Source.AbsolutePath.EndsWith(SeoToolsConfig.STORE_PURCHASE_CONFIRM_PATH, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            dynamic doc = browser.Document;

            var d = new HtmlDocument();
            // The live DOM markup is reparsed with HtmlAgilityPack so that XPath queries can read
            // it.
            d.LoadHtml(doc.documentElement.InnerHtml);

            var title = HtmlDocumentUtils.GetInnerText(d, "/html/head/title");
            // A title beginning with "Error" (case-sensitive) marks a failed purchase page, so no
            // callback is made.
            if(!string.IsNullOrEmpty(title) && title.StartsWith("Error"))
            {
                return ;
            }

            var email = HtmlDocumentUtils.GetInnerText(d, "//input[@id='RegisteredToEmail']", "value");
            var licenseKey = HtmlDocumentUtils.GetInnerText(d, "//input[@id='LicenseKey']", "value");
            // Example: an empty email, or a license value that is not a GUID, returns without a
            // callback.
            if (string.IsNullOrEmpty(email) || licenseKey.IsGuid() == false)
            {
                // Not a valid email or license key.
                return;
            }

            // A null callback is simply skipped.
            DidPurchase?.Invoke(email, licenseKey);
        }
    }
}
