/*
 * Creates the add-in's windows through their controllers. It prepares each window to run inside
 * the host spreadsheet process, with keyboard input enabled and the active Excel window as owner.
 */
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using SeoTools.Store;

namespace SeoTools.UI.WPF.Controllers
{
	public class WindowFactory
	{
		public static Window BuildStartWindow(int? ifNotProShowFor = null)
		{
			return SetupWindow(new UIStartController(ifNotProShowFor).GetWindow());
		}

		public static Window BuildRegisterWindow(
			StoreFeature feature = null,
			System.Action onClose = null)
		{
			return SetupWindow(new UIRegisterController(feature, onClose).GetWindow());
		}

		public static Window BuildPurchaseWindow(DidPurchaseDelegate didPurchase)
		{
			return SetupWindow(new UIPurchaseController(didPurchase).GetWindow());
		}

		public static Window BuildAboutWindow()
		{
			return SetupWindow(new UIAboutController().GetWindow());
		}

		internal static Window SetupWindow(Window window)
		{
			// Lets a WPF window opened from a Windows Forms host receive keyboard input.
			ElementHost.EnableModelessKeyboardInterop(window);

			// The helper is needed only for setting the owner, which keeps the window tied to the
			// active Excel window.
			var windowInteropHelper = new WindowInteropHelper(window)
				{ Owner = SeoToolsFunctions.ActiveExcelHwnd };

			return window;
		}
	}
}
