namespace SeoTools.Spider.Columns
{
    /// <summary>
    /// Runs on the backend to create columns from config data
    /// </summary>
    public interface IColumnsFactory
    {
        /// <summary>
        /// Check CanCreate first; the interface defines no result for an unknown name.
        /// </summary>
        Column Create(string name);
        bool CanCreate(string name);
    }
}
