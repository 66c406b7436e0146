/*
 * One URL to process, with its crawl depth, the link that led to it and a per-item cache that is
 * created on first access.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Spider
{
    public class SpiderFood
    {
        /// <summary>
        /// Zero for seed URLs; each followed link is one deeper than its source page.
        /// </summary>
        public int Level { get; set; }
        public Uri Url { get; set; }
        public string AnchorText { get; set; }
        public string Rel { get; set; }
        public Uri DiscoveredOn { get; set; }
        public bool IsInternal { get; set; }
        public SpiderFoodType Type { get; set; }

        private Dictionary<string, object> _Cache;
        public Dictionary<string, object> Cache => _Cache ?? (_Cache = new Dictionary<string, object>());
    }
}
