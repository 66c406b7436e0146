namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>One proxy of the HTTP settings' proxy list (address is host:port).</summary>
    public class UIProxyModel
    {
        public string Address { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
