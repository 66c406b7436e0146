/*
 * Builds and drives the start window. The constructor fills a view model with configuration
 * values, the registration state and commands bound to private handlers, then creates the view and
 * records that the window opened. Registering hides the start window while a modal register dialog
 * runs. Afterwards the start window either closes, if registration now holds, or is shown again.
 */
using System.Windows;
using SeoTools.Store;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
	public class UIStartController : IWindowController
	{
		public UIStartController(int? ifNotProShowFor = null)
		{
			Model = new UIStartModel
			{
				AdUrl = SeoToolsConfig.STORE_START_AD_URL,
				ApplicationName = SeoToolsConfig.APPLICATION_LONG_NAME,
				ApplicationVersion = SeoToolsFunctions.SeoToolsVersion(),
				IsPro = StoreManager.Instance.IsRegistered,
				Closed = new DelegateCommand(_ => { _Closed(); }),
				Register = new DelegateCommand(_ => { _Register(); }),
				HideOnStartup = new DelegateCommand(_HideOnStartup),
				WhatsNew = new DelegateCommand(_ => { _WhatsNew(); }),
				IfNotProShowFor = ifNotProShowFor ?? SeoToolsConfig.STORE_START_WINDOW_FORCED_DISPLAY_SECS,
				IsHideOnStartup = !SeoToolsSettings.Instance.ShowStartWindowIfPro
			};

			View = new UIStartWindow(Model);

			Tracking.Tracker.UiOpened("start");
		}

		private UIStartWindow View { get; set; }

		private UIStartModel Model { get; set; }

		public Window GetWindow() { return View; }

		private void _Closed()
		{
			SeoToolsUtils.CreateWorkbookIfNotExists();
		}

		private void _Register()
		{
			try
			{
				View.Visibility = Visibility.Hidden;

				WindowFactory.BuildRegisterWindow().ShowDialog();

				if (StoreManager.Instance.IsRegistered)
				{
					Model.IsPro = true;
					View.StopTimer();
				}
			}
			finally
			{
				// The finally block runs even when the register dialog throws, so the start window
				// is never left hidden: it closes once registration holds and reappears otherwise.
				if (StoreManager.Instance.IsRegistered)
					View.Close();
				else
					View.Visibility = Visibility.Visible;
			}
		}

		private void _HideOnStartup(object _hide)
		{
			var hide = (bool)_hide;
			SeoToolsSettings.Instance.ShowStartWindowIfPro = !hide;
		}

		private void _WhatsNew()
		{
			SeoToolsUtils.ShowWhatsNew();
		}
	}
}
