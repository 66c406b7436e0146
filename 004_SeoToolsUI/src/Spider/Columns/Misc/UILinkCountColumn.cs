namespace SeoToolsUI.Spider.Columns.Misc
{
    /// <summary>
    /// Which links a link-count column counts; the same names as the add-in's LinkCountColumn.Type.
    /// </summary>
    public enum LinksType
    {
        All,
        Internal,
        External
    }

    /// <summary>
    /// Link count: which links are counted and whether each distinct link counts once.
    /// </summary>
    public class UILinkCountColumn : UISpiderColumn
    {
        private LinksType _linksType;
        private bool _distinct;

        public LinksType LinksType { get { return _linksType; } set { Set(ref _linksType, value); } }
        public bool Distinct { get { return _distinct; } set { Set(ref _distinct, value); } }
    }
}
