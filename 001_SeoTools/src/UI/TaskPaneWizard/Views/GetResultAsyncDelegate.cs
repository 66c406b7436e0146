using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Async counterpart of GetResultDelegate, adding status-bar suppression and cancellation.
    /// </summary>
    public delegate Task<ResultCell[,]> GetResultAsyncDelegate(object[] values, bool hideStatusBar, PageCursor cursor,
        CancellationToken cancelToken);
}
