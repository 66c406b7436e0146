namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// Link count: which links are counted and whether each distinct link counts once.
    /// </summary>
    public class UILinkCountColumn : UISpiderColumn
    {
        /// <summary>
        /// Which links are counted; the same names and order as the add-in's LinkCountColumn.Type.
        /// </summary>
        public enum Type
        {
            All,
            Internal,
            External
        }

        private Type _linksType;
        private bool _distinct;

        public Type LinksType { get { return _linksType; } set { Set(ref _linksType, value); } }
        public bool Distinct { get { return _distinct; } set { Set(ref _distinct, value); } }
    }
}
