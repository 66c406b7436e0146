using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// Supplies the page cursor that result fetches use for paging.
    /// </summary>
    public delegate PageCursor GetPageCursorDelegate();
}
