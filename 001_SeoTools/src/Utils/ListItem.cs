/*
 * Plain data holder pairing a display label with a value string.
 */
namespace SeoTools.Utils
{
    public class ListItem
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
