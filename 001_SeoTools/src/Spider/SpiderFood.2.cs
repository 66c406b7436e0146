using System;
using System.Collections.Generic;

namespace SeoTools.Spider
{
    public class SpiderFood
    {
        public int Level { get; set; }
        public Uri Url { get; set; }
        public string AnchorText { get; set; }
        public string Rel { get; set; }
        public Uri DiscoveredOn { get; set; }
        public bool IsInternal { get; set; }

        public SpiderFoodType Type { get; set; }

        private Dictionary<string, object> _cache = null;
        public Dictionary<string, object> Cache
        {
            get
            {
                // Created on first read, so Cache never returns null and items that never use it
                // allocate no dictionary.
                return _cache ?? (_cache = new Dictionary<string, object>());
            }
        }
    }
}
