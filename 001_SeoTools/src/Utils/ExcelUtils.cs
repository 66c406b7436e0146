using ExcelDna.Integration;
using log4net;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using Window = Microsoft.Office.Interop.Excel.Window;

namespace SeoTools.Utils
{
    using Utils.Errors;

    public static class ExcelUtils
    {
        public static string GetAvailableTabName(this string name)
        {
            var excelApp = SeoToolsFunctions.ExcelApplication;
            int worksheetsCount = excelApp.ActiveWorkbook.Worksheets.Count;

            var worksheets = new List<string>();

            for (int i = 1; i <= worksheetsCount; i++)
            {
                worksheets.Add(excelApp.ActiveWorkbook.Worksheets[i].Name);
            }

            if (worksheets.Contains(name))
            {
                // Suffixes are tried from _1 upward, so if "Data" and "Data_1" exist, "Data_2" is
                // returned.
                for (int i = 1; ; i++)
                {
                    string newName = $"{name}_{i}";
                    if (!worksheets.Contains(newName))
                    {
                        return newName;
                    }
                }
            }

            return name;
        }
        public static object Eval(string formula)
        {
            Application excelApp = null;
            // If the application cannot be reached, Eval returns null instead of throwing.
            try
            {
                excelApp = SeoToolsFunctions.ExcelApplication;
            }
            catch (Exception)
            {
            }

            if (excelApp != null)
            {
                object obj = excelApp.Evaluate(formula);
                // A range result is replaced by its cell values.
                if (obj is Range)
                {
                    obj = ((Range)obj).Value;
                }
                if (obj is object[,])
                {
                    object[,] array = (object[,])obj;
                    object[] array2 = null;
                    // A 2-D result becomes the 1-D array from ArrayUtils.TryVectorize only when
                    // that call succeeds; otherwise it is returned as is.
                    if (ArrayUtils.TryVectorize(array, out array2))
                    {
                        obj = array2;
                    }
                }

                // Evaluate reports an Excel error as an int code rather than a number, so an int
                // result is turned into an exception.
                if (obj is int)
                {
                    var error = (int)obj;
                    var err = ExcelCvErr.FromCode(error);
                    throw new ExcelCvErrException(err, $"Unable to evaluate [{formula}]: {err}");
                }

                return obj;
            }

            return null;
        }

        public static bool IsNullOrEmpty(object obj)
        {
            if (obj != null)
            {
                // Excel-DNA's empty, missing and error markers all count as empty.
                if (obj is ExcelEmpty || obj is ExcelMissing || obj is ExcelError)
                {
                    return true;
                }

                if (obj is string str)
                {
                    return string.IsNullOrEmpty(str);
                }

                return false;
            }

            return true;
        }

        private static Regex _hasProtocolRegex = new Regex(@"^[0-9A-Za-z]+://", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        public static string ResolvePath(string path)
        {
            Application app;

            if (_hasProtocolRegex.IsMatch(path))
            {
                return new FileInfo(path).FullName;
            }
            else
            {
                app = SeoToolsFunctions.ExcelApplication;
            }

            // A relative path is joined to the active workbook's folder, which is empty until the
            // workbook has been saved.
            if (!string.IsNullOrEmpty(app.ActiveWorkbook.Path))
            {
                var fullPath = app.ActiveWorkbook.Path + "\\" + path;

                return new FileInfo(fullPath).FullName;
            }
            else
            {
                throw new System.Exception("Package Name Required");
            }
        }

        public static DateTime ParseDate(object date)
        {
            DateTime result;

            // A double is an Excel serial date.
            if (date is double)
            {
                return DateTime.FromOADate((double)date);
            }
            else
            {
                string s = date.ToString();
                // The current culture is tried first, then a fixed US month/day/year format.
                // ParseExact throws if both fail, and a null date throws on ToString.
                if(! DateTime.TryParse(s, out result))
                    result = DateTime.ParseExact(s, "MM/dd/yyyy", new CultureInfo("en-US"));
            }

            return result;
        }

        public static DateTime? ParseDateNullable(object date)
        {
            if (date != null)
            {
                if (date is double)
                {
                    // A zero serial or an empty string means no date. Other types also give null,
                    // while an unparsable non-empty string throws.
                    if ((double)date != 0d)
                    {
                        return DateTime.FromOADate((double)date);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (date is string)
                {
                    if ((string)date != "")
                    {
                        return DateTime.Parse(date.ToString());
                    }
                    else
                    {
                        return null;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Escape string for Excel worksheet formula
        /// </summary>
        public static string EscapeString(string input)
        {
            return input.Replace("\"", "\"\"");          // " to double ""
        }

        /// <summary>
        /// Escape string for Excel worksheet formula and split to chunks due to Excel formula length limitations (255)
        /// </summary>
        public static IEnumerable<string> EscapeAndSplitIntoChunks(string str, int chunkLength = 255)
        {
            // Null or empty input yields no chunks at all.
            if (string.IsNullOrEmpty(str))
                yield break;

            // With a length of 1, a leading quote would back off to an empty chunk and never
            // advance.
            if (chunkLength < 2)
                throw new ArgumentException();

            var input = EscapeString(str);

            while (input.Length > 0)
            {
                if (chunkLength >= input.Length)
                {
                    yield return input;
                    yield break;
                }

                var length = chunkLength;

                // The backoff keeps every chunk starting on a pair boundary. For example, "a\"b"
                // escapes to four characters; with chunkLength 2 the chunks are "a", then the
                // escaped quote pair, then "b".
                int i = 0;
                while (length - i - 1 >= 0 && input[length - i - 1] == '"') // Count trailing quotes
                {
                    i++;
                }

                length -= (i % 2 == 0 ? 0 : 1); // Odd count would split an escaped "" pair

                string escapedStr = input.Substring(0, length);
                input = input.Substring(length, input.Length - length);

                yield return escapedStr;
            }
        }

        /// <summary>
        /// The argument must be a boxed ExcelError, or the cast throws.
        /// </summary>
        public static object ToComError(this object excelError) => ToComError((ExcelError)excelError);

        public static object ToComError(this ExcelError excelError)
        {
            const int ErrNull = -2146826288;
            const int ErrDiv0 = -2146826281;
            const int ErrValue = -2146826273;
            const int ErrRef = -2146826265;
            const int ErrName = -2146826259;
            const int ErrNum = -2146826252;
            const int ErrNA = -2146826246;

            // Any value not listed below leaves err at 0.
            int err = 0;

            switch (excelError)
            {
                case ExcelError.ExcelErrorNull:
                    err = ErrNull;
                    break;
                case ExcelError.ExcelErrorDiv0:
                    err = ErrDiv0;
                    break;
                case ExcelError.ExcelErrorValue:
                // A data-fetch failure is reported to COM as #VALUE!.
                case ExcelError.ExcelErrorGettingData:
                    err = ErrValue;
                    break;
                case ExcelError.ExcelErrorRef:
                    err = ErrRef;
                    break;
                case ExcelError.ExcelErrorName:
                    err = ErrName;
                    break;
                case ExcelError.ExcelErrorNum:
                    err = ErrNum;
                    break;
                case ExcelError.ExcelErrorNA:
                    err = ErrNA;
                    break;
            }

            // ErrorWrapper makes COM marshal the code as an error value rather than a plain
            // integer.
            return new ErrorWrapper(err);
        }

        public static bool IsComError(object error)
        {
            // Only a boxed int is checked, against the seven codes ToComError can produce.
            if(error is int)
            {
                switch ((int)error)
                {
                    case -2146826246:
                        return true;
                    case -2146826265:
                        return true;
                    case -2146826273:
                        return true;
                    case -2146826288:
                        return true;
                    case -2146826259:
                        return true;
                    case -2146826281:
                        return true;
                    case -2146826252:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Convert column number 4 to D
        /// </summary>
        public static string ECol(int colIndex)
        {
            int dividend = colIndex;
            string columnName = "";
            int modulo;

            while (dividend > 0)
            {
                // Column letters count from 1 with no zero digit, hence the minus one. For
                // example, 28 gives B and then A, so "AB", and 702 gives "ZZ". Zero or a negative
                // index gives "".
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (int)((dividend - modulo) / 26);
            }

            return columnName;
        }

        public static string ERange(int fromCol, int fromRow, int cols, int rows)
        {
            // For example, ERange(2, 3, 2, 4) gives "B3:C6"; cols and rows must be at least 1.
            return ECol(fromCol) + fromRow + ":" + ECol(fromCol + cols - 1) + (fromRow + rows - 1);
        }

        public static ExcelError? ParseExcelError(string input)
        {
            if (input.Equals("#N/A"))
            {
                return ExcelError.ExcelErrorNA;
            }

            if (input.Equals("#VALUE!"))
            {
                return ExcelError.ExcelErrorValue;
            }

            if (input.Equals("#NULL!"))
            {
                return ExcelError.ExcelErrorNull;
            }

            return null;
        }

        public static string GetCurrentCellFormula()
        {
            return SeoToolsFunctions.ExcelApplication.ActiveCell.Formula;
        }

        #region private

        private static bool GetIsMainThread()
        {
            IntPtr mainExcelWindow = NativeCode.GetForegroundWindow();
            if (mainExcelWindow == IntPtr.Zero)
            {
                return false;
            }

            int tread;
            NativeCode.GetWindowThreadProcessId(mainExcelWindow, out tread);

            var currentThreadId = Process.GetCurrentProcess().Id;

            return (tread == currentThreadId);
        }
        internal static void HideExcelWindowIfOwned()
        {
            if (GetIsMainThread())
            {
                return;
            }

            // The window switch is queued to run later on Excel's main thread as a macro.
            ExcelAsyncUtil.QueueAsMacro(() => { NativeCode.SwitchToThisWindow(SeoToolsFunctions.ActiveExcelHwnd, false); });
        }

        /// <summary>
        /// Activates the Excel window with the given handle
        /// </summary>
        /// <param name="hWnd">Handle of the window to activate</param>
        internal static void ActivateExcelWindow(this IntPtr hWnd)
        {
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                // Runs in macro context on Excel's main thread; only the first window with a
                // matching handle is activated, and no match does nothing.
                foreach (Window window in SeoToolsFunctions.ExcelApplication.Windows)
                {
                    if ((IntPtr)window.Hwnd == hWnd)
                    {
                        window.Activate();

                        break;
                    }
                }
            });
        }

        #endregion

        /// <summary>
        /// Brings forward, on Excel's main thread, the window (and so the workbook) with the given
        /// handle; nothing happens when no window has it.
        /// </summary>
        public static void AsyncActivateAssociatedWorkbook(IntPtr hwnd)
        {
            SeoToolsUtils.RunOnMainThread(() =>
            {
                foreach (Window window in SeoToolsFunctions.ExcelApplication.Windows)
                {
                    if (window.Hwnd == hwnd.ToInt32())
                    {
                        window.Activate();
                        return;
                    }
                }
            });
        }
    }
}
