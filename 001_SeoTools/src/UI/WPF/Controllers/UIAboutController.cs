using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using SeoTools.Networking;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using Window = System.Windows.Window;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIAboutController : ControllerBase
    {
        private readonly UIAboutWindow _view;
        private readonly UIAboutModel _model;

        private UIAboutWindow View { get { return _view; } }

        private UIAboutModel Model { get { return _model; } }

        public UIAboutController()
        {
            var configFile = SeoToolsSettings.ConfigFilePath;
            var model = new UIAboutModel(new DelegateCommand(o => ClearCache()))
                {
                    Version = SeoToolsFunctions.SeoToolsVersion(),
                    ThirdPartySoftware =
                        new ObservableCollection<UILinkViewModel>(
                            SeoToolsConfig.THIRD_PARTY_SOFTWARE
                            .Select(lib =>
                                new UILinkViewModel(
                                        lib.Title,
                                        new Uri(lib.Url),
                                        new DelegateCommand(o => OpenUrl((Uri)o)))))
                };
            model.Email = new UILinkViewModel("info@vendor.example",
    new Uri("mailto:info@vendor.example"),
    new DelegateCommand(o => OpenEmail((Uri)o)));
            model.Twitter = new UILinkViewModel("@examplevendor",
                new Uri("https://twitter.com/examplevendor"),
                new DelegateCommand(o => OpenUrl((Uri)o)));
            model.HomePage = new UILinkViewModel("http://vendor.example",
                new Uri("http://vendor.example"),
                new DelegateCommand(o => OpenUrl((Uri)o)));
            // When no config file exists, the label is a placeholder and the Uri is null.
            model.ConfigFile = new UILinkViewModel((configFile != null && configFile.Exists) ? configFile.FullName : "(local configuration)",
                (configFile != null && configFile.Exists) ? new Uri(configFile.FullName) : null,
                new DelegateCommand(o => OpenFile((Uri)o)));
            // The model must be assigned before UpdateDisplay, which writes through Model, and
            // before the view is built, so the window receives populated values.
            _model = model;
            UpdateDisplay();
            _view = new UIAboutWindow(Model);
        }

        /// <summary>
        /// Also discards stored cookies, then re-reads memory use and the cached count so the
        /// dialog shows the post-clear figures.
        /// </summary>
        private void ClearCache()
        {
            HttpLoader.CookieContainer = null;
            SeoToolsCache.Instance.ClearAllTypes();
            Model.MemoryUsage = SeoToolsUtils.GetMemoryUsage();
            Model.CachedSize = SeoToolsCache.Instance.CountCachedUrlAllTypes();
        }

        /// <summary>
        /// Called only from the constructor; these figures change otherwise only through
        /// ClearCache.
        /// </summary>
        private void UpdateDisplay()
        {
            Model.MemoryUsage = SeoToolsUtils.GetMemoryUsage();
            Model.CachedSize = SeoToolsCache.Instance.CountCachedUrlAllTypes();
        }

        private void OpenUrl(Uri url)
        {
            SeoToolsUtils.OpenWebpage(url.OriginalString);
        }

        private void OpenFile(Uri url)
        {
            // Any launch failure is swallowed so clicking a link never throws out of the dialog.
            try
            {
                Process.Start(url.OriginalString);
            }
            catch
            {
            }
        }

        private void OpenEmail(Uri email)
        {
            // A null Uri is ignored.
            if (email != null)
            {
                Process.Start(string.Format("{0}?Subject=SEO Tools for Excel {1}", email, SeoToolsFunctions.SeoToolsVersion()));
            }
        }

        public Window GetWindow()
        {
            return View;
        }
    }
}
