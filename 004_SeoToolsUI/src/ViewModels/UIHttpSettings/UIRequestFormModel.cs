namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>One form field sent with the request.</summary>
    public class UIRequestFormModel
    {
        public string Param { get; set; }
        public string Value { get; set; }
    }
}
