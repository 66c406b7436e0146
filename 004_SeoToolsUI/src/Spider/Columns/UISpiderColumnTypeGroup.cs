namespace SeoToolsUI.Spider.Columns
{
    /// <summary>
    /// The group a column type is listed under; groups are shown by Order.
    /// </summary>
    public class UISpiderColumnTypeGroup
    {
        public string Name { get; set; }
        public int Order { get; set; }
    }
}
