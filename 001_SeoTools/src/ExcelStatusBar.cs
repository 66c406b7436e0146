using System;
using System.Collections.Generic;
using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>Excel's status bar as the URL processing shows it.</summary>
    public static class ExcelStatusBar
    {
        /// <summary>The Excel windows whose status-bar popup already stops on cancellation.</summary>
        public static readonly HashSet<IntPtr> CancellationRegistrations = new HashSet<IntPtr>();

        public static void SetStatusBarMessage(string message)
        {
            SeoToolsUtils.SetStatusBar(message);
        }
    }
}
