namespace SeoTools.Utils
{
    public enum FilterType
    {
        /// <summary>
        /// Regex is the only value; the explicit zero makes it the enum's default.
        /// </summary>
        Regex = 0
    }
}
