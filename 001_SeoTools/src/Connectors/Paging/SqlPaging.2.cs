namespace SeoTools.Connectors.Paging
{
    /// <summary>
    /// Adds nothing. It keeps the base defaults and the base batch handling.
    /// </summary>
    public class SqlPaging : AbstractPaging
    {
        public SqlPaging() : base() { }
    }
}
