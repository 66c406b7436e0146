namespace SeoTools.Spider
{
    /// <summary>
    /// Spider is value 0, so an unset SpiderMode field reads as Spider.
    /// </summary>
    public enum SpiderMode
    {
        Spider,

        List,

        Workbook
    }
}
