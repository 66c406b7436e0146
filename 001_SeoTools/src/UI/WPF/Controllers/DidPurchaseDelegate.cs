namespace SeoTools.UI.WPF.Controllers
{
    /// <summary>
    /// Invoked with the buyer's email and license key after a purchase.
    /// </summary>
    public delegate void DidPurchaseDelegate(string email, string licenseKey);
}
