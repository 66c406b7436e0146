// Stand-in for Excel-DNA's ribbon and task-pane types (ExcelDna.Integration.CustomUI,
// .Extensibility): the host calls a ribbon's callbacks; a task pane holds its content control.
using System;
using System.Windows.Forms;

namespace ExcelDna.Integration.Extensibility
{
    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown = 0,
        ext_dm_UserClosed = 1
    }
}

namespace ExcelDna.Integration.CustomUI
{
    using ExcelDna.Integration.Extensibility;

    public interface IRibbonControl
    {
        string Id { get; }
        string Tag { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public abstract class ExcelRibbon
    {
        public virtual string GetCustomUI(string RibbonID) => null;
        public virtual void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom) { }
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public delegate void CustomTaskPaneEvents_VisibleStateChangeEventHandler(CustomTaskPane CustomTaskPaneInst);

    /// <summary>A task pane: holds an instance of its content control; showing it raises VisibleStateChange.</summary>
    public class CustomTaskPane
    {
        bool _visible;
        internal CustomTaskPane(UserControl content, string title) { ContentControl = content; Title = title; }
        public object ContentControl { get; }
        public string Title { get; }
        public MsoCTPDockPosition DockPosition { get; set; }
        public int Width { get; set; }
        public bool Visible
        {
            get => _visible;
            set { if (_visible == value) return; _visible = value; VisibleStateChange?.Invoke(this); }
        }
        public event CustomTaskPaneEvents_VisibleStateChangeEventHandler VisibleStateChange;
        public void Delete() { _visible = false; ContentControl.GetType().GetMethod("Dispose", Type.EmptyTypes)?.Invoke(ContentControl, null); }
    }

    public static class CustomTaskPaneFactory
    {
        public static CustomTaskPane CreateCustomTaskPane(Type userControlType, string title)
            => new CustomTaskPane((UserControl)Activator.CreateInstance(userControlType), title);
    }
}

namespace ExcelDna.Logging
{
    using System.Collections.Generic;

    /// <summary>Excel-DNA's log window: here the lines go to the console when shown.</summary>
    public static class LogDisplay
    {
        static readonly List<string> Lines = new List<string>();
        public static void WriteLine(string format, params object[] args) { lock (Lines) Lines.Add(string.Format(format, args)); }
        public static void Show()
        {
            lock (Lines) foreach (var line in Lines) Console.WriteLine(line);
        }
    }
}
