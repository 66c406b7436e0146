/*
 * Plain progress record for a crawl, holding counts of queued, found and processed items, the
 * depth, and a memory string tagged DebugMode.
 */
using SeoTools.Utils;

namespace SeoTools.Spider {
    public class SpiderProgress {
        public int Queue { get; set; }
        public int Found { get; set; }
        public int Processed { get; set; }
        public int Depth { get; set; }
        
        [DebugMode]
        public string Memory { get; set; }
    }
}
