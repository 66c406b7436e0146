using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
    public interface IColumnController
    {
        UISpiderColumn Model { get; }

        /// <summary>
        /// Returns the backend Column that stands behind the UI Model.
        /// </summary>
        Column GetColumn();
    }
}
