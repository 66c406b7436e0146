namespace SeoToolsUI.Connectors.Suites
{
    /// <summary>
    /// A connector suite in the list, shown by Name.
    /// </summary>
    public class UISuiteModel
    {
        public string Name { get; set; }
    }
}
