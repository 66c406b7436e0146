using System;
using System.IO;
using System.Reflection;
using System.Threading;
using ExcelDna.Integration;
using ExcelDna.Registration;
using SeoTools.ExecutionHandlers;
using SeoTools.Store;
using SeoTools.Tracking;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;

namespace SeoTools
{
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        /// <summary>
        /// Excel-DNA calls this when the add-in loads: the store loads the activation (the
        /// settings load on first use), the start window is queued for the main thread unless a
        /// registered user hid it, usage analytics start, the status bar goes back to Excel when
        /// the last fetch ends, and the worksheet functions are registered, async ones first, then
        /// the return conversions and the execution handlers.
        /// </summary>
        public void AutoOpen()
        {
            StoreManager.Instance.Init();
            if (!StoreManager.Instance.IsRegistered || SeoToolsSettings.Instance.ShowStartWindowIfPro)
                SeoToolsUtils.RunOnMainThread(() => WindowFactory.BuildStartWindow().ShowDialog());
            Tracker.Init();
            UrlProcessingMonitor.ProcessingQueueEmpty += (sender, e) => SeoToolsUtils.ClearStatusBar();
            _ = Connectors.ConnectorManager.Instance.Value;
            ExcelRegistration.GetExcelFunctions()
                .ProcessAsyncRegistrations(nativeAsyncIfAvailable: false)
                .ProcessParameterConversions(_GetPostAsyncReturnConversionConfig())
                .ProcessFunctionExecutionHandlers(new FunctionExecutionConfiguration()
                    .AddFunctionExecutionHandler(SuppressInDialogFunctionExecutionHandler.Selector)
                    .AddFunctionExecutionHandler(NotRegisteredExecutionHandlerHelper.Selector)
                    .AddFunctionExecutionHandler(registration => new ExceptionExecutionHandler()))
                .RegisterFunctions();
        }

        public void AutoClose()
        {
            Tracker.Shutdown();
        }

        public enum RecalculationType
        {
            All,
            Errors,
            Blanks
        }

        public static readonly Version VERSION_INSTALLED = Assembly.GetExecutingAssembly().GetName().Version;

        /// <summary>The model of each open workbook: the tables that DumpTo has written into it.</summary>
        internal static readonly WorkbookModels Models = new WorkbookModels();

        public static Microsoft.Office.Interop.Excel.Application ExcelApplication => (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;

        public static IntPtr ActiveExcelHwnd => ExcelDnaUtil.WindowHandle;

        /// <summary>The folder the add-in was loaded from.</summary>
        public static DirectoryInfo Path => new FileInfo(ExcelDnaUtil.XllPath).Directory;

        public static string SeoToolsUserAgent() => SeoToolsConfig.APPLICATION_LONG_NAME + "/" + VERSION_INSTALLED;

        /// <summary>Cancelled by the Stop button; every web function links its token to this one.</summary>
        public static CancellationTokenSource ApplicationLevelUdfCancellationTokenSource { get; private set; } = new CancellationTokenSource();

        /// <summary>Stops the running calculations; the functions called afterwards get a fresh token.</summary>
        public static void StopUdfProcessing()
        {
            var stopped = ApplicationLevelUdfCancellationTokenSource;
            ApplicationLevelUdfCancellationTokenSource = new CancellationTokenSource();
            stopped.Cancel();
        }

        private static void ConvertFormulasException(Exception ex)
        {
            SeoToolsUtils.Error("Converting formulas to values", "Failed.", ex);
        }
    }
}
