/*
 * The names under which worksheet functions report their use to the tracker.
 */
namespace SeoTools
{
    internal static class CustomCategory
    {
        /// <summary>The category of the add-in's own worksheet functions, as in their ExcelFunction attributes.</summary>
        internal const string SeoToolsName = "SeoTools";
    }
}
