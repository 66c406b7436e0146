namespace SeoTools.Spider
{
    /// <summary>
    /// Counters for a running crawl. Memory carries the DebugMode attribute.
    /// </summary>
    public class SpiderProgress
    {
        public int Queue { get; set; }
        public int Found { get; set; }
        public int Processed { get; set; }
        public int Depth { get; set; }

        [Utils.DebugMode]
        public string Memory { get; set; }
    }
}
