using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Synchronous fetch returning a two-dimensional grid of result cells.
    /// </summary>
    public delegate ResultCell[,] GetResultDelegate(object[] values, PageCursor cursor);
}
