// Stand-in for the part of Excel-DNA that Excel drives: it loads the add-in assembly, opens it
// (IExcelAddIn.AutoOpen), loads its ribbon (GetCustomUI, onLoad), calls worksheet functions and
// ribbon callbacks, runs the queued macros when idle, and closes the add-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Extensibility;
using ExcelDna.Registration;

namespace ExcelDna.Integration
{
    public static class AddInHost
    {
        static readonly List<IExcelAddIn> AddIns = new List<IExcelAddIn>();
        static readonly List<(ExcelRibbon ribbon, XElement ui)> Ribbons = new List<(ExcelRibbon, XElement)>();

        public static void Load(string addInPath)
        {
            var assembly = Assembly.LoadFrom(addInPath);
            ExcelDnaUtil.XllPath = addInPath;
            ExcelRegistration.AddInAssemblies.Add(assembly);
            var types = LoadableTypes(assembly).Where(t => Loadable(() => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)).ToList();
            foreach (var type in types.Where(t => Loadable(() => typeof(IExcelAddIn).IsAssignableFrom(t))))
            {
                var addIn = (IExcelAddIn)Activator.CreateInstance(type);
                AddIns.Add(addIn);
                addIn.AutoOpen();
            }
            foreach (var type in types.Where(t => Loadable(() => typeof(ExcelRibbon).IsAssignableFrom(t))))
            {
                var ribbon = (ExcelRibbon)Activator.CreateInstance(type);
                var xml = ribbon.GetCustomUI("Microsoft.Excel.Workbook");
                var ui = xml == null ? null : XElement.Parse(xml);
                Ribbons.Add((ribbon, ui));
                var onLoad = (string)ui?.Attribute("onLoad");
                if (onLoad != null)
                    type.GetMethod(onLoad)?.Invoke(ribbon, new object[] { new RibbonUI() });
            }
            ExcelAsyncUtil.RunQueuedMacros();
        }

        /// <summary>
        /// The types of the add-in that this runtime can load: under Mono the WPF windows' types
        /// are missing, as WPF is.
        /// </summary>
        internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null);
            }
        }

        /// <summary>What the runtime can read of a member, or default when it needs WPF, which is missing under Mono.</summary>
        internal static T Loadable<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (Exception ex) when (ex is System.IO.FileNotFoundException || ex is TypeLoadException)
            {
                return default(T);
            }
        }

        /// <summary>Calculates one worksheet function call in the active cell of the workbook.</summary>
        public static object Calculate(string functionName, params object[] arguments)
        {
            var result = ExcelRegistration.Call(functionName, arguments);
            ExcelAsyncUtil.RunQueuedMacros();
            return result;
        }

        /// <summary>Presses the ribbon control whose onAction is the callback (or calls the callback with the id given).</summary>
        public static void Press(string callback, string tag = null)
        {
            foreach (var (ribbon, ui) in Ribbons)
            {
                var method = ribbon.GetType().GetMethod(callback);
                if (method == null) continue;
                var element = ui?.Descendants().FirstOrDefault(e => (string)e.Attribute("onAction") == callback && (tag == null || (string)e.Attribute("tag") == tag));
                var control = new RibbonControl((string)element?.Attribute("id") ?? callback, tag ?? (string)element?.Attribute("tag"));
                method.Invoke(ribbon, method.GetParameters().Length == 0 ? null : new object[] { control });
                ExcelAsyncUtil.RunQueuedMacros();
                return;
            }
            throw new ArgumentException("No ribbon callback " + callback);
        }

        public static void Close()
        {
            foreach (var (ribbon, _) in Ribbons)
            {
                Array custom = new object[0];
                ribbon.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }
            foreach (var addIn in AddIns)
                addIn.AutoClose();
            ExcelAsyncUtil.RunQueuedMacros();
            Ribbons.Clear();
            AddIns.Clear();
        }

        class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, string tag) { Id = id; Tag = tag; }
            public string Id { get; }
            public string Tag { get; }
        }

        class RibbonUI : IRibbonUI
        {
            public void Invalidate() { }
            public void InvalidateControl(string ControlID) { }
        }
    }
}
