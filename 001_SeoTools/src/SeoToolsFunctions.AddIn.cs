/*
 * Holds the add-in's startup helpers, worksheet functions and selection commands, all as static
 * members that share settings, cache and error handling from SeoToolsSettings, SeoToolsCache and
 * ErrorManager. The startup path compares the installed version with one fetched online and may
 * prompt the user; a failure that looks like a missing framework falls through to the same
 * framework warning that the registry probe uses. The worksheet functions catch their own
 * exceptions and return ErrorManager's result to the cell instead of throwing into Excel. The
 * selection commands read the active Excel selection, skip it when a table or pivot table
 * conflicts, then work on the optimized range.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using ExcelDna.Integration;
using ExcelDna.Integration.Extensibility;
using ExcelDna.Registration;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Excel;
using SeoTools.ExecutionHandlers;
using SeoTools.Tracking;
using SeoTools.Utils;
using SeoToolsUI;
using DataTable = System.Data.DataTable;

namespace SeoTools
{
    /// <summary>
    /// The add-in main class.
    /// </summary>
    public partial class SeoToolsFunctions : IExcelAddIn
    {
        #region AutoOpen Related methods

        /// <summary>
        /// Builds a return conversion for async registrations: DateTime results become a short-date
        /// string and DateTime.MinValue becomes an empty cell, so an unset date shows blank instead
        /// of a year-one date.
        /// </summary>
        private static ParameterConversionConfiguration _GetPostAsyncReturnConversionConfig()
        {
            return new ParameterConversionConfiguration().AddReturnConversion((type, reg) =>
            {
                if (type == typeof(DateTime))
                {
                    // Formats with "d", the current culture's short date pattern, so the same date
                    // can read differently on machines with other regional settings.
                    return (Expression<Func<DateTime, object>>)(value => value == DateTime.MinValue ? "" : value.ToString("d"));
                }
                else if (type == typeof(DateTime[]))
                {
                    // Converts each element the same way, so an array result keeps its length and
                    // blanks only the MinValue entries.
                    return (Expression<Func<DateTime[], object>>)(value => value.Select(v => v == DateTime.MinValue ? "" : v.ToString("d")).ToArray());
                }
                // Returning null leaves every other return type without a conversion.
                return null;
            }, null, false);
        }

        #endregion

        #region Account creation and access

        /// <summary>
        /// Checks the version of the product and compares it with the latest version available.
        /// </summary>
        public static Task CheckLatestVersion()
        {
            // The whole check, including the download, runs synchronously before the
            // already-completed task is returned; with the setting off nothing is fetched at all.
            if (SeoToolsSettings.Instance.CheckLatestVersionOnStartup)
            {
                try
                {
                    Version latestVersion = null;
                        string latestVersionString = null;
                        WebClientWithProxy client = new WebClientWithProxy();
                        client.Headers["User-Agent"] = SeoToolsUserAgent();
                        // The installed version is formatted into the request URL, and the
                        // response is trimmed so trailing whitespace or a newline does not break
                        // the Version parse below.
                        latestVersionString = client.DownloadString(String.Format(SeoToolsConfig.URL_LATEST_VERSION, VERSION_INSTALLED)).Trim();
                        // A response that is not a valid version string throws here and ends up in
                        // the generic catch, so no prompt appears.
                        latestVersion = new Version(latestVersionString);

                        var promptVersion = SeoToolsSettings.Instance.PromptLatestVersionWhenGreaterThan;
                        bool prompt = true;
                        // The flag is reset on every check, so a previous result never lingers
                        // when this check finds no newer release.
                        SeoToolsSettings.Instance.AddinUpdateAvailable = false;

                        // PromptLatestVersionWhenGreaterThan suppresses the prompt up to a
                        // threshold: with it set to 2.0, a latest version of 2.0 gives no prompt,
                        // while 2.1 still prompts if it beats the installed version.
                        if (!string.IsNullOrEmpty(promptVersion))
                        {
                            Version greaterThan = new Version(promptVersion);
                            if (latestVersion <= greaterThan)
                            {
                                prompt = false;
                            }
                        }

                        // Both conditions must hold; for example latest 5.2 against installed 5.1
                        // sets AddinUpdateAvailable and shows the dialog, while latest 5.1 against
                        // installed 5.1 does nothing.
                        if (prompt && (latestVersion > VERSION_INSTALLED))
                        {
                            SeoToolsSettings.Instance.AddinUpdateAvailable = true;
                            // The dialog is queued as an Excel macro and then run on the main
                            // thread, so the status display and message box are touched from the
                            // UI thread rather than the calling thread.
                            ExcelAsyncUtil.QueueAsMacro(() =>
                            {
                                SeoToolsUtils.RunOnMainThread(() =>
                                                                    {
                                                                        SEOToolsStatusDisplay.Instance.SetNewVersionAvailable();
                                                                        if (DialogResult.Yes ==
                                                                            MessageBox.Show(
                                                                                "New version available: " + latestVersionString +
                                                                                "\n\nWould you like more information now?",
                                                                                "SeoTools for Excel",
                                                                                MessageBoxButtons.YesNo,
                                                                                MessageBoxIcon.Question,
                                                                                MessageBoxDefaultButton.Button1))
                                                                        {
                                                                            SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_NEW_VERSION_MATERIAL_INFO);
                                                                        }
                                                                    });
                            });
                        }
                    }
                catch (FileNotFoundException)
                {
                    _ShowMissingFullDotNet();
                }
                catch (Exception ex)
                {
                    // Any other failure, including network and parse errors, is routed to
                    // ErrorIfDebug and does not stop startup.
                    SeoToolsUtils.ErrorIfDebug(
                        "SeoToolsFunctions.AutoOpen", 
                        "Failed in QueueUserWorkItem.",
                        ex);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true only when the full-framework Release value is absent, after already showing
        /// the prompt; it returns false both when the value exists and when reading the registry
        /// throws.
        /// </summary>
        private static bool _CheckForFullDotNet()
        {
            try
            {
                // Registry.GetValue returns null when the key or the value does not exist, so
                // either case counts as missing.
                if (Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Release", null) == null)
                {
                    _ShowMissingFullDotNet();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Registry failures are reported and then treated as "not missing", so the user
                // gets no prompt in that case.
                ErrorManager.ReportException(ex, false);
                SeoToolsUtils.ErrorIfDebug("_CheckForFullDotNet()", ex: ex);
            }

            return false;
        }

        private static void _ShowMissingFullDotNet()
        {
            if (DialogResult.Yes == MessageBox.Show("SeoTools for Excel requires the \"full\" version of the .Net 4.5 framework to work properly. Go get it?",
                "SeoTools for Excel",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning))
            {
                SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_DOTNET);
            }
        }

        #endregion
        #region DEBUGGING

        private static void RunTests()
        {
            // The tests run on the main thread, since _RunTests uses the Excel object model;
            // failures are shown to the user.
            SeoToolsUtils.RunOnMainThread(() =>
            {
                try
                {
                    _RunTests();
                }
                catch (Exception ex)
                {
                    SeoToolsUtils.Error("Running tests", "Failed.", ex);
                }
            });
        }

        private static void _RunTests()
        {
            // Each "Tests.Test" element under the settings root becomes one worksheet; the element
            // text is the formula without its leading "=".
            var tests = SeoTools.Utils.XmlUtils.GetElements(SeoToolsSettings.Instance.GetRoot(), "Tests.Test");
            // The counter advances for every test, named or not, so an unnamed third test gets the
            // sheet name "Test3".
            int count = 1;

            foreach (var test in tests)
            {
                var name = SeoTools.Utils.XmlUtils.AttributeValueOrDefault<string>(test, "Name");
                var formula = test.Value;
                var excel = ExcelApplication;
                // Uses the active workbook or, when none is open, creates one, and adds a fresh
                // sheet for each test.
                dynamic objSheet = (excel.ActiveWorkbook ?? excel.Workbooks.Add()).Worksheets.Add();
                objSheet.Name = name ?? ("Test" + count);
                var titleCell = objSheet.Cells[1, 1];
                // A1 shows the formula as a bold title; the text has no "=" so it displays as
                // written instead of being evaluated.
                titleCell.Formula = formula;
                titleCell.Font.Bold = true;

                var formulaCell = objSheet.Cells[2, 1];
                // A2 gets the same text with "=" added, so the result of the test formula appears
                // directly under its title.
                formulaCell.Formula = "=" + formula;

                count++;
            }
        }
        #endregion

        #region Main Section

        /// <summary>
        /// Clears all URLs in cache
        /// </summary>
        /// <param name="url">Url (optional; supports wildcards)</param>
        /// <returns></returns>
        [ExcelFunction(Description = "Clears all URLs in cache", Category = "SeoTools")]
        [SuppressInDialog]
        [Free]
        public static object SeoToolsClearCache([ExcelArgument(Description = "Url (optional; supports wildcards)")] string url)
        {
            try
            {
                Tracker.Function("SeoToolsClearCache");

                // An empty or missing argument becomes "*", so calling the function with no URL
                // clears every cached entry of every type.
                if (string.IsNullOrEmpty(url))
                {
                    url = "*";
                }

                return SeoToolsCache.Instance.ClearAllTypes(url);
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("SeoToolsClearCache", ex, null, true, new[] { url });
            }
        }

        /// <summary>
        /// Lists all URLs in cache
        /// </summary>
        /// <param name="url">Url (optional; supports wildcards)</param>
        /// <returns></returns>
        [ExcelFunction(Description = "Lists all URLs in cache", Category = "SeoTools")]
        [SuppressInDialog]
        [Free]
        public static object SeoToolsListCache([ExcelArgument(Description = "Url (optional; supports wildcards)")] string url)
        {
            try
            {
                Tracker.Function("SeoToolsListCache");

                // As with clearing, no URL means the wildcard "*" and lists the whole cache.
                if (string.IsNullOrEmpty(url))
                {
                    url = "*";
                }

                var result = SeoToolsCache.Instance.GetCacheList(url);

                if (result == null)
                {
                    // A null list is shown as an empty cell rather than an error value.
                    return string.Empty;
                }

                // ArrayUtils.Transpose turns the flat list into a two-dimensional array, and
                // Adjust turns an empty one into an empty string.
                return Adjust(ArrayUtils.Transpose(result.Cast<object>()));
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("SeoToolsListCache", ex, null, true, new[] { url });
            }
        }

        /// <summary>
        /// Returns the current version of SeoTools
        /// </summary>
        /// <returns></returns>
        [ExcelFunction(Description = "Returns the current version of SeoTools", Category = "SeoTools")]
        [Free]
        public static string SeoToolsVersion()
        {
            return StringUtils.EatRight(VERSION_INSTALLED.ToString(), ".0");
        }

        /// <summary>
        /// Returns the fingerprint of the current SeoTools user
        /// </summary>
        /// <returns></returns>
        [ExcelFunction(Description = "Returns the fingerprint of the current SeoTools user", Category = "SeoTools")]
        [Free]
        public static string SeoToolsFingerPrint()
        {
            // Tracking happens before the value is read, so the call is recorded even if
            // fingerprinting fails.
            Tracker.Function("SeoToolsFingerPrint");
            return FingerPrint.Value();
        }

        /// <summary>
        /// Returns a config setting inside the file Seotools.config.xml using an XPath request.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Returns a config setting inside the file Seotools.config.xml using an XPath request.", Category = "SeoTools")]
        [Free]
        public static object SeoToolsGetConfig(string xpath)
        {
            // Tracking sits outside the try, so only the lookup itself is covered by the error
            // handler.
            Tracker.Function("SeoToolsGetConfig");

            try
            {
                // A blank or whitespace-only xpath throws here and the cell receives
                // ErrorManager's result for that exception.
                Required(xpath, "xpath");

                return SeoToolsSettings.ExternalGet(xpath);
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("SeoToolsGetConfig", ex, null, true, new { xpath });
            }
        }

        /// <summary>
        /// Changes a config setting inside the file Seotools.config.xml using an XPath request.
        /// </summary>
        /// <param name="xpath"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        [ExcelFunction(Description = "Changes a config setting inside the file Seotools.config.xml using an XPath request.", Category = "SeoTools")]
        [Free]
        public static object SeoToolsSetConfig(string xpath, string value)
        {
            Tracker.Function("SeoToolsSetConfig");

            try
            {
                Required(xpath, "xpath");

                // The value is passed through as text; any conversion or validation is up to
                // ExternalSet.
                SeoToolsSettings.ExternalSet(xpath, value);

                // Echoes the assignment back to the cell, e.g. an xpath of "Proxy/Host" and value
                // "localhost" returns "Proxy/Host <- localhost".
                return xpath + " <- " + value;
            }
            catch (Exception ex)
            {
                return ErrorManager.Instance.HandleError("SeoToolsSetConfig", ex, null, true, new { xpath, value });
            }
        }

        /// <summary>
        /// Ajusts the result object if it is null or empty.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        private static object Adjust<T>(T[,] result)
        {
            // A null array or one with zero elements, such as a 0-by-0 result, becomes an empty
            // string so the cell shows blank.
            if (result == null || result.Length == 0)
            {
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Adjusts and fixes multiple line cell ranges.
        /// </summary>
        /// <param name="arg">The argument.</param>
        /// <returns></returns>
        private static object AdjustArg(object arg)
        {
            object arg1 = arg;
            // Only a non-empty two-dimensional array, as Excel passes for a multi-cell range, is
            // reshaped; scalars and other values pass straight to the empty check.
            if (arg is Array && ((Array)arg).Rank == 2 && ((Array)arg).Length > 0)
            {
                object[,] arrayArgs = (object[,])arg;
                int max = arrayArgs.GetUpperBound(dimension: 0);
                // Joins the first column of every row with newlines; a three-row, two-column range
                // yields its three left-hand cells on separate lines, and the other columns are
                // ignored.
                arg1 = String.Join("\n", Enumerable.Range(0, max + 1).Select(i => arrayArgs[i, 0].ToString()));
            }
            // Values that ExcelUtils.IsNullOrEmpty treats as empty are normalized to null so
            // callers test a single case.
            if (!ExcelUtils.IsNullOrEmpty(arg1))
                return arg1;
            return null;
        }

        /// <summary>
        /// Throws an exception if the parameter value is not supplied.
        /// </summary>
        /// <param name="param"></param>
        private static void Required(string param, string paramName)
        {
            // Whitespace-only text counts as missing, not just null or empty.
            if (string.IsNullOrWhiteSpace(param))
                throw new ArgumentException("Missing required '" + paramName + "' argument.");
        }

        /// <summary>
        /// Gets the first element of a 2x2 array, the most simple use case. Generic type.
        /// </summary>
        /// <param name="data">Data array.</param>
        /// <returns>First element or default for the type.</returns>
        private static T FirstOrDefault<T>(object[,] data)
        {
            // Null or zero-length input gives default(T); otherwise the top-left cell is cast
            // directly to T, which throws InvalidCastException when the cell holds another type.
            if (data == null || data.Length == 0)
                return default(T);

            return (T)data[0, 0];
        }

        #endregion

        #region Selection utils section

        /// <summary>
        /// Recalculates the selected cells
        /// </summary>
        /// <param name="type">Recalculation Type.</param>
        public static void Recalculate(RecalculationType type)
        {
            try
            {
                dynamic selection = ExcelApplication.Selection;
                Microsoft.Office.Interop.Excel.Range selectedCells = (Microsoft.Office.Interop.Excel.Range)selection;
                // A selection that conflicts with a table or pivot table stops the whole command
                // before any cell is touched.
                if (RangeHelper.TestTableConflict(selectedCells, "Recalculate"))
                    return;
                if (RangeHelper.TestPivotTableConflict(selectedCells, "Recalculate"))
                    return;

                selectedCells = RangeHelper.OptimizeSelectedRange(selectedCells);

                foreach (Microsoft.Office.Interop.Excel.Range oneCell in selectedCells.Cells)
                {
                    bool doIt = false;

                    // Cells without formulas are never touched, whatever the recalculation type.
                    if (oneCell.HasFormula)
                    {
                        switch (type)
                        {
                            case RecalculationType.All:
                                doIt = true;
                                break;

                            case RecalculationType.Errors:
                                doIt = RangeHelper.CellContainsError(oneCell);
                                break;

                            case RecalculationType.Blanks:
                                // "Blanks" means the cell's displayed text is empty, so a formula
                                // showing an empty string qualifies but one showing 0 does not.
                                doIt = (oneCell.Text.Length == 0);
                                break;

                            default:
                                // An unknown type throws at the first formula cell, and the catch
                                // below reports it as a recalculation failure.
                                throw new ArgumentOutOfRangeException("type", "Invalid recalculation type.");
                        }

                        if (doIt)
                        {
                            // Assigning the formula to itself makes Excel re-enter it, which
                            // forces only that cell to recalculate.
                            oneCell.Formula = oneCell.Formula;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RecalculateException(ex);
            }
        }

        private static void RecalculateException(Exception ex)
        {
            // A COM error whose message contains "no such interface supported", in any letter
            // case, is ignored silently; every other failure is shown to the user.
            if (ex.Message.ToLower().Contains("no such interface supported"))
                return;
            SeoToolsUtils.Error("Recalculating formulas", "Failed.", ex);
        }

        /// <summary>
        /// Converts to values the selection of Excel.
        /// </summary>
        public static void ConvertToValuesInSelection()
        {
            try
            {
                dynamic selection = ExcelApplication.Selection;
                Microsoft.Office.Interop.Excel.Range selectedCells = (Microsoft.Office.Interop.Excel.Range)selection;
                if (RangeHelper.TestTableConflict(selectedCells, "Converting formulas to values"))
                    return;
                if (RangeHelper.TestPivotTableConflict(selectedCells, "Converting formulas to values"))
                    return;

                selectedCells = RangeHelper.OptimizeSelectedRange(selectedCells);
                // Copy replaces the clipboard contents, and the paste below reads them back from
                // there.
                selectedCells.Copy();
                // Pasting values and number formats onto the top-left cell overwrites every
                // formula in the copied block with its current result while keeping its display
                // format.
                selectedCells.Cells[1, 1].pastespecial(
                    Microsoft.Office.Interop.Excel.XlPasteType.xlPasteValuesAndNumberFormats);

                // Runs after the paste, so it works on the cells as they are once they hold
                // values.
                RangeHelper.DeleteDumpComments(selectedCells);
            }
            catch (Exception ex)
            {
                ConvertFormulasException(ex);
            }
        }

        #endregion
    }
}
