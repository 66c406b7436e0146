/*
 * Declares P/Invoke bindings to user32 for switching to a window, reading the foreground window
 * handle and finding a window's owning thread and process.
 */
using System;
using System.Runtime.InteropServices;

namespace SeoTools.Utils
{
    internal static class NativeCode
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the owning thread id and writes the process id to the out parameter.
        /// SetLastError lets callers read a failure code through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);
    }

}
