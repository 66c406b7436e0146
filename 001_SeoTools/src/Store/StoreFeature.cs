/*
 * A plain data record holding a title, link and description.
 */
namespace SeoTools.Store
{
    public class StoreFeature
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Description { get; set; }
    }
}
