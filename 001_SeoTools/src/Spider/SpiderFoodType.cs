namespace SeoTools.Spider
{
    /// <summary>
    /// Root is first, so it is value 0 and the default food type.
    /// </summary>
    public enum SpiderFoodType
    {
        Root,
        Link,
        Image,
        Stylesheet,
        Javascript,
        Icon,
        Swf,
        Other
    }
}
