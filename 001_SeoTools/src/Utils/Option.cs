/*
 * Pairs an option value with a flag marking it as the default.
 */
namespace SeoTools.Utils
{
    public class Option
    {
        public string Value { get; set; }
        public bool IsDefault { get; set; }
    }
}
