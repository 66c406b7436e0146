// Stand-in for Excel-DNA's ExcelDna.Integration (not served here): the attributes, values and
// host calls that the add-in uses, working over the in-memory workbook of stubs/Excel.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Microsoft.Office.Interop.Excel;

namespace ExcelDna.Integration
{
    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public ExcelFunctionAttribute() { }
        public ExcelFunctionAttribute(string description) { Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public bool IsMacroType { get; set; }
        public bool IsVolatile { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public ExcelArgumentAttribute() { }
        public ExcelArgumentAttribute(string description) { Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool AllowReference { get; set; }
    }

    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();
        ExcelEmpty() { }
        public override string ToString() => "";
    }

    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();
        ExcelMissing() { }
        public override string ToString() => "";
    }

    /// <summary>A block of cells on a sheet of the in-memory workbook (0-based rows and columns).</summary>
    public class ExcelReference
    {
        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst; RowLast = rowLast; ColumnFirst = columnFirst; ColumnLast = columnLast; SheetId = sheetId;
        }
        public int RowFirst { get; }
        public int RowLast { get; }
        public int ColumnFirst { get; }
        public int ColumnLast { get; }
        public IntPtr SheetId { get; }
    }

    public delegate void ExcelAction();

    public static class XlCall
    {
        public const int xlfCaller = 89;
        public const int xlfReftext = 146;

        /// <summary>The cell whose formula is being calculated; the host sets it for each call.</summary>
        [ThreadStatic] internal static ExcelReference Caller;

        public static object Excel(int xlFunction, params object[] parameters)
        {
            switch (xlFunction)
            {
                case xlfCaller:
                    return Caller ?? new ExcelReference(0, 0, 0, 0, IntPtr.Zero);
                case xlfReftext:
                    var reference = (ExcelReference)parameters[0];
                    bool a1 = parameters.Length > 1 && Convert.ToBoolean(parameters[1]);
                    var book = ExcelDnaUtil.ApplicationClass.ActiveWorkbook;
                    var sheet = (Worksheet)book.ActiveSheet;
                    string first = a1 ? A1(reference.RowFirst, reference.ColumnFirst) : $"R{reference.RowFirst + 1}C{reference.ColumnFirst + 1}";
                    string last = a1 ? A1(reference.RowLast, reference.ColumnLast) : $"R{reference.RowLast + 1}C{reference.ColumnLast + 1}";
                    return $"[{book.Name}]{sheet.Name}!" + (first == last ? first : first + ":" + last);
                default:
                    throw new NotSupportedException("XlCall " + xlFunction);
            }
        }

        static string A1(int row, int column)
        {
            string letters = "";
            for (int c = column + 1; c > 0; c = (c - 1) / 26)
                letters = (char)('A' + (c - 1) % 26) + letters;
            return "$" + letters + "$" + (row + 1);
        }
    }

    public static class ExcelAsyncUtil
    {
        static readonly ConcurrentQueue<ExcelAction> Macros = new ConcurrentQueue<ExcelAction>();

        /// <summary>Excel runs a queued macro once it is back on its main thread and idle.</summary>
        public static void QueueAsMacro(ExcelAction action) => Macros.Enqueue(action);

        /// <summary>Cancelled when the host stops calculating (the Esc key in Excel).</summary>
        public static CancellationTokenSource Calculation { get; set; } = new CancellationTokenSource();

        /// <summary>Runs an async function and gives its result, or #VALUE! when it fails.</summary>
        internal static object RunTask(Func<CancellationToken, System.Threading.Tasks.Task> function)
        {
            try
            {
                var task = function(Calculation.Token);
                task.Wait();
                return task.GetType().GetProperty("Result")?.GetValue(task);
            }
            catch (Exception)
            {
                return ExcelError.ExcelErrorValue;
            }
        }

        internal static object RunFunction(Func<CancellationToken, object> function) => function(Calculation.Token);

        /// <summary>
        /// The host's idle time: runs the macros queued so far, in order. As in Excel-DNA, a macro
        /// that fails is logged (LogDisplay) and the next one runs.
        /// </summary>
        public static void RunQueuedMacros()
        {
            while (Macros.TryDequeue(out var action))
            {
                try { action(); }
                catch (Exception ex) { ExcelDna.Logging.LogDisplay.WriteLine("{0}", ex); }
            }
        }
    }

    /// <summary>Posts to Excel's main thread, that is, queues the work as a macro.</summary>
    public class ExcelSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => ExcelAsyncUtil.QueueAsMacro(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    public class ExcelLimits
    {
        public int MaxRows => 1048576;
        public int MaxColumns => 16384;
    }

    public static class ExcelDnaUtil
    {
        static readonly Lazy<ApplicationClass> _application = new Lazy<ApplicationClass>(() =>
        {
            var application = new ApplicationClass();
            application.Workbooks.Add();
            return application;
        });

        internal static ApplicationClass ApplicationClass => _application.Value;

        /// <summary>Excel's Application object: the in-memory workbook application.</summary>
        public static object Application => _application.Value;
        public static double ExcelVersion => 16.0;
        public static IntPtr WindowHandle => IntPtr.Zero;
        public static ExcelLimits ExcelLimits { get; } = new ExcelLimits();
        /// <summary>Path of the loaded add-in; the host sets it when it loads the add-in.</summary>
        public static string XllPath { get; internal set; }
        public static bool IsInFunctionWizard() => false;
    }
}
