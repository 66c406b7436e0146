using SeoTools.Store;
using SeoTools.Tracking;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIStartController : ControllerBase
    {
        private UIStartWindow View { get; set; }
        private UIStartModel Model { get; set; }

        /// <summary>
        /// A null showForTimes falls back to SeoToolsConfig.MaxConcurrency as the IfNotProShowFor
        /// count.
        /// </summary>
        public UIStartController(int? showForTimes = null)
        {
            // prepare model
            Model = new UIStartModel
            {
                AdUrl = SeoToolsConfig.ScriptRootUrl,
                ApplicationName = SeoToolsConfig.APPLICATION_LONG_NAME,
                ApplicationVersion = SeoToolsFunctions.SeoToolsVersion(),
                IsPro = StoreManager.Instance.IsRegistered,
                Closed = new DelegateCommand(x => ClosedCommand(), null),
                Register = new DelegateCommand(x => RegisterCommand(), null),
                HideOnStartup = new DelegateCommand(x => HideOnStartupCommand(x), null),
                WhatsNew = new DelegateCommand(x => WhatsNewCommand(), null),
                IfNotProShowFor = showForTimes ?? SeoToolsConfig.MaxConcurrency,
                IsHideOnStartup = !SeoToolsSettings.Instance.ShowStartWindowIfPro

            };

            // prepare view
            View = new UIStartWindow(Model);

            // The start screen is tracked once per controller, when it is built, not each time it
            // is shown.
            Tracker.Track("UIStartController", null, 1);
        }

        public Window GetWindow()
        {
            return View;
        }

        /// <summary>
        /// Each close adds one to the start window count.
        /// </summary>
        private void ClosedCommand()
        {
            SeoToolsUtils.AddToStartWindowCount();
        }

        private void RegisterCommand()
        {
            try
            {
                // hide window if it`s now showing
                View.Visibility = Visibility.Hidden;
                WindowFactory.BuildRegisterWindow(null, null).ShowDialog();

                if (StoreManager.Instance.IsRegistered)
                {
                    Model.IsPro = true;
                    // The start window's timer is stopped as soon as registration succeeds, before
                    // the window closes.
                    View.StopTimer();
                }
            }
            finally
            {
                // This runs even if the registration dialog throws, so the start window is never
                // left hidden: it closes once registered and is shown again otherwise.
                if (StoreManager.Instance.IsRegistered)
                {
                    View.Close();
                }
                else
                {
                    View.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// isChecked must be a boxed bool. The setting is stored inverted, matching IsHideOnStartup
        /// in the constructor.
        /// </summary>
        private void HideOnStartupCommand(object isChecked)
        {
            SeoToolsSettings.Instance.ShowStartWindowIfPro = !(bool) isChecked;
        }

        private void WhatsNewCommand()
        {
            SeoToolsUtils.ShowWhatsNew();
        }
    }
}
