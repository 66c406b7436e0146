// Most callers name SeoToolsUtils without "using SeoTools.Utils;" from inside namespace SeoTools,
// while UISpiderController writes SeoTools.Utils.SeoToolsUtils; this alias lets both resolve.
global using SeoToolsUtils = SeoTools.Utils.SeoToolsUtils;

/*
 * Helpers shared by the whole add-in: opening web pages, showing errors and alerts, running work
 * on Excel's main thread, the status bar, writing value grids into cells, reading wizard formulas
 * back into arguments, and the folders the add-in keeps its files in. The members near the end
 * carry the names that other copies of the callers use for the same helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using Range = Microsoft.Office.Interop.Excel.Range;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;

namespace SeoTools.Utils
{
    public static class SeoToolsUtils
    {
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(SeoToolsUtils));

        /// <summary>
        /// Raised by the ribbon while it writes "=Function()" into the cell just before Excel's
        /// function wizard opens, so that write counts as being in the function wizard.
        /// </summary>
        public static bool OpeningFunctionWizard { get; set; }

        /// <summary>
        /// Set while the licence (register) dialog is open; IsLicenseDialog reports it.
        /// </summary>
        public static bool LicenseDialogOpen { get; set; }

        public static bool IsLicenseDialog()
        {
            return LicenseDialogOpen;
        }

        public static bool IsInFunctionWizard()
        {
            return OpeningFunctionWizard || ExcelDnaUtil.IsInFunctionWizard();
        }

        public static void OpenWebpage(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// What's new in this release is described on the page of the latest version.
        /// </summary>
        public static void ShowWhatsNew()
        {
            OpenWebpage(SeoToolsConfig.URL_LATEST);
        }

        #region Errors and alerts

        /// <summary>
        /// Logs the error and shows it in an alert. With showNow the alert opens on the calling
        /// thread and this returns once it is closed; otherwise it is queued on Excel's main
        /// thread, so any thread may call this. The stack trace is shown only in debug mode.
        /// </summary>
        public static void Error(string title, string message = null, Exception ex = null, string source = null, bool showNow = false)
        {
            _logger.Error(title + (message == null ? "" : ": " + message), ex);

            if (showNow)
                ShowAlert(title, message, ex, source, UIAlertModel.Icons.Error);
            else
                ExcelAsyncUtil.QueueAsMacro(() => ShowAlert(title, message, ex, source, UIAlertModel.Icons.Error));
        }

        public static void Error(string title, Exception e)
        {
            Error(title, null, e);
        }

        /// <summary>
        /// Shows the error only in debug mode; callers report the exception themselves.
        /// </summary>
        public static void ErrorIfDebug(string source, string message = null, Exception ex = null)
        {
            if (SeoToolsSettings.Instance.DebugMode)
                Error(source, message, ex);
        }

        /// <summary>
        /// Shows a warning on the calling thread and returns once it is closed.
        /// </summary>
        public static void Alert(string message, string title)
        {
            ShowAlert(title, message, null, null, UIAlertModel.Icons.Warn);
        }

        private static void ShowAlert(string title, string message, Exception ex, string source, UIAlertModel.Icons icon)
        {
            var infoItems = new List<UIAlertModel.InfoItem>();
            if (!string.IsNullOrEmpty(message))
                infoItems.Add(new UIAlertModel.InfoItem() { Info = message });
            if (!string.IsNullOrEmpty(source))
                infoItems.Add(new UIAlertModel.InfoItem() { Header = "Source", Info = source });
            if (ex != null)
            {
                infoItems.Add(new UIAlertModel.InfoItem() { Header = "Exception", Info = ex.GetType().Name });
                infoItems.Add(new UIAlertModel.InfoItem() { Header = "Message", Info = ex.Message });
            }

            var detailedInfoItems = new List<UIAlertModel.InfoItem>();
            if (ex != null && SeoToolsSettings.Instance.DebugMode)
                detailedInfoItems.Add(new UIAlertModel.InfoItem() { Header = "Stack trace", Info = Environment.NewLine + ex.StackTrace?.Trim() });

            var model = new UIAlertModel()
            {
                WindowTitle = "SeoTools",
                Title = title,
                Icon = icon,
                InfoItems = infoItems.ToArray(),
                DetailedInfoItems = detailedInfoItems.ToArray(),
                OpenWebsite = (url) => { OpenWebpage(url); },
            };
            var window = new UIAlertWindow(model);
            WindowFactory.SetupWindow(window);
            window.ShowDialog();
        }

        #endregion

        #region Excel's main thread

        public static void RunOnMainThread(ExcelAction action)
        {
            ExcelAsyncUtil.QueueAsMacro(action);
        }

        /// <summary>
        /// Queues the action like RunOnMainThread; WaitAsync on the result completes when the action
        /// has run, and fails with the action's exception if it threw.
        /// </summary>
        public static Waitable WaitableRunOnMainThread(ExcelAction action)
        {
            var waitable = new Waitable();
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                try
                {
                    action();
                    waitable.Done.SetResult(true);
                }
                catch (Exception e)
                {
                    waitable.Done.SetException(e);
                }
            });
            return waitable;
        }

        public class Waitable
        {
            // The waiting code goes on on the thread pool, not inside Excel's macro.
            internal readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            public Task WaitAsync()
            {
                return Done.Task;
            }
        }

        /// <summary>
        /// Excel's status bar is written on the main thread; clearing hands it back to Excel.
        /// </summary>
        public static void SetStatusBar(string text)
        {
            RunOnMainThread(() => SeoToolsFunctions.ExcelApplication.StatusBar = text);
        }

        public static void ClearStatusBar()
        {
            RunOnMainThread(() => SeoToolsFunctions.ExcelApplication.StatusBar = false);
        }

        public static void CreateWorkbookIfNotExists()
        {
            var excel = SeoToolsFunctions.ExcelApplication;
            if (excel.ActiveWorkbook == null)
                excel.Workbooks.Add();
        }

        #endregion

        #region Cells

        /// <summary>
        /// Writes the grid into the block that starts rowOffset rows below the cell. A number
        /// format that is not null is set on its cell before the values are written, so text
        /// cells ("@") keep their values as text.
        /// </summary>
        public static void InsertValues(Range cell, object[,] values, int rowOffset, object[,] numberFormats = null)
        {
            int rows = values.GetLength(0);
            int columns = values.GetLength(1);
            if (rows == 0 || columns == 0)
                return;

            Range start = cell.Offset[rowOffset, 0];
            Range target = ((Worksheet)cell.Parent).Range[start, start.Offset[rows - 1, columns - 1]];

            if (numberFormats != null)
            {
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < columns; j++)
                        if (numberFormats[i, j] != null)
                            ((Range)target.Cells[i + 1, j + 1]).NumberFormat = numberFormats[i, j];
            }

            target.Value = values;
        }

        /// <summary>
        /// Clears the previous dump, or, when it is not given, the block that starts at the cell:
        /// as many rows as the filled cells going down from it and as many columns as the filled
        /// cells going right.
        /// </summary>
        public static void ClearPreviousDump(Range cell, Range previousDump)
        {
            if (previousDump == null)
            {
                int rows = 0;
                while (!ExcelUtils.IsNullOrEmpty((object)cell.Offset[rows, 0].Value))
                    rows++;
                int columns = 0;
                while (!ExcelUtils.IsNullOrEmpty((object)cell.Offset[0, columns].Value))
                    columns++;
                if (rows == 0 || columns == 0)
                    return;
                previousDump = ((Worksheet)cell.Parent).Range[cell, cell.Offset[rows - 1, columns - 1]];
            }

            previousDump.Clear();
        }

        /// <summary>
        /// Selects the cell at the (row, column) offset from the range's top-left cell.
        /// </summary>
        public static void xl_SelectRange(Range range, Tuple<int, int> offset)
        {
            range.Offset[offset.Item1, offset.Item2].Select();
        }

        #endregion

        #region Formulas

        /// <summary>
        /// Reads back a formula that TaskPaneWizardUtils.BuildFormula wrote: "=Identifier(...)",
        /// or "=Dump(Identifier(...))" with ",TRUE" before the last parenthesis when transposed.
        /// Gives one value per type, null where the argument is left out; text, numbers and
        /// TRUE/FALSE become the given type, and any other argument (a reference or expression)
        /// comes back as "[argument]". A formula of another function gives an empty array.
        /// </summary>
        public static object[] ParseFormulaWithDump(string formula, string identifier, out bool dump, out bool transpose, Type[] types)
        {
            dump = false;
            transpose = false;

            var call = SplitCall(formula.Trim().TrimStart('='));
            if (call != null && call.Item1.Equals("Dump", StringComparison.OrdinalIgnoreCase) && call.Item2.Count > 0)
            {
                dump = true;
                transpose = call.Item2.Count > 1 && call.Item2[1].Trim().Equals("TRUE", StringComparison.OrdinalIgnoreCase);
                call = SplitCall(call.Item2[0].Trim());
            }

            if (call == null || !call.Item1.Equals(identifier, StringComparison.OrdinalIgnoreCase))
                return new object[0];

            var values = new object[types.Length];
            for (int i = 0; i < types.Length && i < call.Item2.Count; i++)
                values[i] = ParseArgument(call.Item2[i].Trim(), types[i]);
            return values;
        }

        /// <summary>
        /// The HttpSettings(...) formula read into its fourteen slots.
        /// </summary>
        public static void ParseFormulaWithDump(string formula, string identifier,
            out bool cache, out bool collectCookies, out bool showStatusbar, out int intervalBetweenRequests,
            out string requestMethod, out string requestContentType,
            out object[,] requestHeaders, out object[,] requestForm, out object[,] proxies,
            out string user, out string password, out string requestEncoding, out string responseEncoding, out bool readable)
        {
            var values = ParseFormulaWithDump(formula, identifier, out _, out _, new[] {
                typeof(bool), typeof(bool), typeof(bool), typeof(int), typeof(string), typeof(string),
                typeof(object[,]), typeof(object[,]), typeof(object[,]),
                typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool) });
            T At<T>(int i) => i < values.Length && values[i] is T value ? value : default(T);

            cache = At<bool>(0);
            collectCookies = At<bool>(1);
            showStatusbar = At<bool>(2);
            intervalBetweenRequests = At<int>(3);
            requestMethod = At<string>(4);
            requestContentType = At<string>(5);
            requestHeaders = At<object[,]>(6);
            requestForm = At<object[,]>(7);
            proxies = At<object[,]>(8);
            user = At<string>(9);
            password = At<string>(10);
            requestEncoding = At<string>(11);
            responseEncoding = At<string>(12);
            readable = At<bool>(13);
        }

        /// <summary>
        /// Splits "Name(a, b, ...)" into the name and its top-level arguments; null when the text
        /// is not one call.
        /// </summary>
        private static Tuple<string, List<string>> SplitCall(string text)
        {
            int open = text.IndexOf('(');
            if (open <= 0 || !text.EndsWith(")"))
                return null;

            var arguments = new List<string>();
            var current = new StringBuilder();
            bool inText = false;
            int depth = 0;
            foreach (char c in text.Substring(open + 1, text.Length - open - 2))
            {
                if (c == '"')
                    inText = !inText;
                else if (!inText && (c == '(' || c == '{'))
                    depth++;
                else if (!inText && (c == ')' || c == '}'))
                {
                    // The closing parenthesis at the end belongs to an earlier call, as in F(a)&G(b).
                    if (--depth < 0)
                        return null;
                }
                else if (!inText && depth == 0 && c == ',')
                {
                    arguments.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }

            if (arguments.Count > 0 || current.ToString().Trim().Length > 0)
                arguments.Add(current.ToString());
            return Tuple.Create(text.Substring(0, open).Trim(), arguments);
        }

        private static object ParseArgument(string argument, Type type)
        {
            if (argument.Length == 0)
                return null;

            object value;
            string text = ParseText(argument);
            double number;
            if (text != null)
                value = text;
            else if (argument.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || argument.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                value = argument.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            else if (double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                value = number;
            else
                return "[" + argument + "]";

            return type.IsPrimitive || type == typeof(string)
                ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture)
                : value;
        }

        /// <summary>
        /// The text of a quoted string, or of quoted chunks joined by &amp;, with "" read as one
        /// quote; null when the argument is something else.
        /// </summary>
        private static string ParseText(string argument)
        {
            var text = new StringBuilder();
            int i = 0;
            while (i < argument.Length)
            {
                if (argument[i] != '"')
                    return null;
                for (i++; ; i++)
                {
                    if (i >= argument.Length)
                        return null;
                    if (argument[i] == '"')
                    {
                        if (i + 1 < argument.Length && argument[i + 1] == '"')
                            i++;
                        else
                            break;
                    }
                    text.Append(argument[i]);
                }
                i++;
                while (i < argument.Length && argument[i] == ' ')
                    i++;
                if (i < argument.Length)
                {
                    if (argument[i] != '&')
                        return null;
                    i++;
                    while (i < argument.Length && argument[i] == ' ')
                        i++;
                }
            }
            return text.ToString();
        }

        #endregion

        #region Machine and folders

        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        public static string ExcelVersion()
        {
            return ExcelDnaUtil.ExcelVersion.ToString(CultureInfo.InvariantCulture);
        }

        public static string NetVersion()
        {
            return RuntimeInformation.FrameworkDescription;
        }

        /// <summary>
        /// The private memory of the Excel process, as in "152.30MB".
        /// </summary>
        public static string GetMemoryUsage()
        {
            return string.Format(new FileSizeFormatProvider(), "{0:fs}", Process.GetCurrentProcess().PrivateMemorySize64);
        }

        /// <summary>
        /// Pixels at 96 dpi scaled to the screen's dpi.
        /// </summary>
        public static int ScaleForDpi(int pixels)
        {
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int)(pixels * graphics.DpiX / 96f);
            }
        }

        /// <summary>
        /// The user's SeoTools folder under the roaming application data. Its FullName ends with a
        /// separator, so a file name can be appended directly.
        /// </summary>
        public static DirectoryInfo AppDataSettingsPath()
        {
            return Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SeoToolsConfig.APPLICATION_SHORT_NAME) + Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// A file in the SeoTools root: the folder above the one the add-in was loaded from.
        /// </summary>
        public static FileInfo ResolveInSeoToolsRoot(string fileName)
        {
            return new FileInfo(Path.Combine(SeoToolsFunctions.Path.Parent.FullName, fileName));
        }

        #endregion
    }
}
