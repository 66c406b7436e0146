using SeoTools.Store;
using System;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
namespace SeoTools.UI.WPF.Controllers
{
    public class WindowFactory
    {
        public static Window BuildStartWindow(int? ifNotProShowFor = null)
        {
            return PrepareOwnedWindow(new UIStartController(ifNotProShowFor).GetWindow());
        }
        public static Window BuildRegisterWindow(StoreFeature feature = null, Action onClose = null)
        {
            return PrepareOwnedWindow(new UIRegisterController(feature, onClose).GetWindow());
        }
        public static Window BuildPurchaseWindow(DidPurchaseDelegate didPurchase)
        {
            return PrepareOwnedWindow(new UIPurchaseController(didPurchase).GetWindow());
        }
        public static Window BuildAboutWindow()
        {
            return PrepareOwnedWindow(new UIAboutController().GetWindow());
        }
        /// <summary>
        /// Every dialog goes through here so it takes keyboard input and is owned by the active
        /// spreadsheet window. The same window instance is returned after setup.
        /// </summary>
        internal static Window PrepareOwnedWindow(Window window)
        {
            // Without modeless keyboard interop, keys typed into a WPF window opened from a
            // Windows Forms host reach the host instead of the window.
            EnableKeyboardInterop(window);
            // The owner is set by handle because the spreadsheet window is not a WPF Window. The
            // dialog then stays in front of it and minimizes with it.
            SetOwnerHandle(GetInteropHelper(window), SeoToolsFunctions.ActiveExcelHwnd);
            return window;
        }
        public WindowFactory()
        {
        }
        internal static void EnableKeyboardInterop(Window window)
        {
            ElementHost.EnableModelessKeyboardInterop(window);
        }
        internal static WindowInteropHelper GetInteropHelper(Window window)
        {
            return new WindowInteropHelper(window);
        }
        internal static void SetOwnerHandle(WindowInteropHelper helper, IntPtr owner)
        {
            helper.Owner = owner;
        }
    }
}
