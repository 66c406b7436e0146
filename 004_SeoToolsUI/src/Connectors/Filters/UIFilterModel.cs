using SeoToolsUI.MVVM;

namespace SeoToolsUI.Connectors.Filters
{
    /// <summary>
    /// A filter of the connector list (a category, All, New or Updates) with its suite count.
    /// </summary>
    public class UIFilterModel : ViewModelBase
    {
        private int _count;

        public string Name { get; set; }
        public int Count { get { return _count; } set { Set(ref _count, value); } }
    }
}
