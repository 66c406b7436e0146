namespace SeoTools.Spider.Columns
{
    /// <summary>
    /// Runs on the UI thread to create column controllers from names.
    /// </summary>
    public interface IControllersFactory
    {
        /// <summary>
        /// Each Create overload has a matching CanCreate to check beforehand.
        /// </summary>
        bool CanCreate(string name);
        bool CanCreate(Column column);
        IColumnController Create(Column column);
        IColumnController Create(string name);
    }
}
