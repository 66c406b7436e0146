namespace SeoToolsUI.Connectors
{
    /// <summary>
    /// A request header shown in the REST connector debugger.
    /// </summary>
    public class HeaderModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
