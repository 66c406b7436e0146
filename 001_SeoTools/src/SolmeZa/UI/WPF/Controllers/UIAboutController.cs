/*
 * Builds the about window's view model (version, third-party links, contact and home links, a link
 * to the settings file, memory and cache figures) and creates the window bound to it. Each link
 * command casts its parameter back to a Uri before opening it. The clear-cache command drops the
 * shared cookie container, empties every cache type and then re-reads both figures so the window
 * shows the new values.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using SolmeZaUI.MVVM;
using SolmeZaUI.Shared;
using SolmeZaUI.ViewModels;
using SolmeZaUI.Views;

namespace SolmeZa.UI.WPF.Controllers {
  public class UIAboutController : IWindowController {
    private UIAboutWindow View { get; }
    private UIAboutModel Model { get; }

    public UIAboutController() {
      var file = SolmeZaSettings.ConfigFilePath;
      Model = new UIAboutModel(new DelegateCommand(_ => {
        ClearCache();
      })) {
        Version = SolmeZaFunctions.SolmeZaVersion(),
        ThirdPartySoftware = new ObservableCollection<UILinkViewModel>(SolmeZaConfig.THIRD_PARTY_SOFTWARE.Select(x => 
          new UILinkViewModel(x.Title, new Uri(x.Url), new DelegateCommand(OpenWebpage))
        )),
        Email = new UILinkViewModel("info@vendor.example", new Uri("mailto:info@vendor.example"), new DelegateCommand(OpenEmail)),
        Twitter = new UILinkViewModel("@vendorhandle", new Uri("https://twitter.com/#!/vendorhandle"), new DelegateCommand(OpenWebpage)),
        HomePage = new UILinkViewModel("https://vendor.example", new Uri("https://vendor.example"), new DelegateCommand(OpenWebpage)),
        ConfigFile = new UILinkViewModel(file != null && file.Exists ? file.FullName : "<Not Found>", file != null && file.Exists ? new Uri(file.FullName) : null, new DelegateCommand(OpenFileInExplorer)),
      };
      // Runs before the window is built, so it opens with current figures.
      UpdateMemoryUsage();
      View = new UIAboutWindow(Model);
    }

    private void ClearCache() {
      SolmeZa.Networking.HttpLoader.CookieContainer = null;
      SolmeZaCache.Instance.ClearAllTypes("*");
      Model.MemoryUsage = SolmeZaUtils.GetMemoryUsage();
      Model.CachedSize = SolmeZaCache.Instance.CountCachedUrlAllTypes();
    }

    private void UpdateMemoryUsage() {
      Model.MemoryUsage = SolmeZaUtils.GetMemoryUsage();
      Model.CachedSize = SolmeZaCache.Instance.CountCachedUrlAllTypes();
    }
    
    private void OpenWebpage(Object url) {
      SolmeZaUtils.OpenWebpage(((Uri) url).OriginalString);
    }
    
    private void OpenEmail(Object email) {
      try {
        // Starting a mailto Uri hands it to the system's default mail handler; any failure is
        // swallowed.
        Process.Start(((Uri) email).OriginalString);
      } catch { }
    }
    
    private void OpenFileInExplorer(Object url) {
      if ((Uri)url != null) {
        // The /select switch opens the containing folder with the file highlighted.
        Process.Start("explorer.exe", $"/select, \"{((Uri) url).LocalPath}\"");
      }
    }
    
    public Window GetWindow() => View;
  }
}
