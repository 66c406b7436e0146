/*
 * One analytics event as it is serialised into a batch, with the JSON names event, properties and
 * timestamp. The timestamp defaults to the UTC creation time in round-trip ISO 8601 form.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SeoTools.Tracking
{
    internal sealed class PostHogEvent
    {
        [JsonProperty("event")]
        public string Name { get; set; }

        [JsonProperty("properties")]
        public Dictionary<string, object> Properties { get; set; }

        [JsonProperty("timestamp")]
        public string Timestamp { get; set; } = DateTime.UtcNow.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
    }
}
