namespace SeoToolsUI.Spider
{
    /// <summary>
    /// The crawl source chosen in the spider window; the same values, in the same order, as the
    /// add-in's SeoTools.Spider.SpiderMode.
    /// </summary>
    public enum SpiderMode
    {
        Spider,

        List,

        Workbook
    }
}
