using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>Excel's status bar as the URL processing shows it.</summary>
    public static class ExcelStatusBar
    {
        public static void SetStatusBarMessage(string message)
        {
            SeoToolsUtils.SetStatusBar(message);
        }
    }
}
