/*
 * Runs the modal HTTP settings dialog. The constructor gives the model its commands, fixed choice
 * lists and the stored proxy settings, copies the passed HttpSettings into it, adds User-Agent
 * presets and then hooks form edits. FillModelFromConfig and CreateConfigFromModel map settings
 * into and out of the model, and are used on open, reset, load, save and confirm. Saved
 * configurations are "Configuration" elements with a Name attribute inside the shared settings
 * store. Show returns a new HttpSettings only when the dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Newtonsoft.Json;
using SolmeZa.Networking;
using SolmeZa.Utils;
using SolmeZaUI.MVVM;
using SolmeZaUI.ViewModels.UIHttpSettings;
using SolmeZaUI.Views;

namespace SolmeZa.UI.WPF.Controllers {
  public class UIHttpSettingsController : IWindowController {
    private UIHttpSettingsWindow View { get; }
    private UIHttpSettingsModel Model { get; }

    public UIHttpSettingsController(
      HttpSettings config,
      Boolean showReadable = false,
      Boolean enableCache = true,
      Boolean enableFailOnHttpError = true,
      Boolean enableShowStatusbar = false,
      Boolean isGlobal = false,
      UIResultMode resultMode = UIResultMode.Original
    ) {
      // The command lambdas read View and Model when they run, not when they are created, so both
      // are assigned by the time any button fires.
      Model = new UIHttpSettingsModel(
        new DelegateCommand(_ => Ok()),
        new DelegateCommand(_ => View.DialogResult = false),
        new DelegateCommand(_ => Save()),
        new DelegateCommand(_ => Load()),
        new DelegateCommand(_ => ResetModel(Model, new HttpSettings())),
        new DelegateCommand(_ => BulkLoadProxies()),
        new DelegateCommand(_ => SolmeZaUtils.OpenWebpage(SolmeZaConfig.URL_PURCHASE_PROXIES)),
        new DelegateCommand((src) => CorrectRandomRequestInterval((String) src)),
        new DelegateCommand(_ => HttpUtils.OpenLocalProxySettings(Model.ProxySettings))
      ) {
        IsGlobal = isGlobal,
        IsReadableEnabled = showReadable, 
        IsCacheEnabled = enableCache,
        IsShowStatusbarEnabled = enableShowStatusbar,
        IsFailOnHttpErrorEnabled = enableFailOnHttpError,
        ResultMode = resultMode,
        
        RequestMethods = new ObservableCollection<String>(new [] { "GET", "POST", "PUT", "HEAD" }),
        RequestContentTypes = new ObservableCollection<String>(
          new [] {
            // Form URL Encoded
            "application/x-www-form-urlencoded",
            
            // Form Data
            "multipart/form-data",
           
            // Raw
            "text/plain",
            "text/html",
            "text/xml",
            "application/json",
          }
        ),
        Encodings = new ObservableCollection<String> (
         new [] {
            "UTF-8",
            "ISO-8859-1",
            "GB2312",
            "Windows-1251",
            "Windows-1252",
            "Shift-JIS",
            "GBK",
            "Windows-1256",
            "ISO-8859-2",
            "EUC-JP",
            "ISO-8859-15",
            "ISO-8859-9",
            "Windows-1250",
            "Windows-1254",
            "EUC-KR",
            "Big5",
            "Windows-874",
            "US-ASCII",
            "TIS-620",
            "ISO-8859-7",
            "Windows-1255"
          }
        ),
        
        ProxySettings = SolmeZaSettings.Instance.StoreProxy
      };
      
      FillModelFromConfig(Model, config);
      LoadPresetHeaders(Model);
      
      // From here on, edits to the form list run ModelOnRequestFormChanged.
      Model.RequestFormChanged += ModelOnRequestFormChanged;      
      View = new UIHttpSettingsWindow { DataContext = Model }; 
    }
    
    /// <summary>
    /// Keeps From no greater than To by moving the other bound: with To at 5, setting From to 8
    /// makes To 8; with From at 5, setting To to 3 makes From 3. Any other src does nothing.
    /// </summary>
    private void CorrectRandomRequestInterval(String src) {
      switch (src) {
        case "from": {
          if (Model.RandomRequestIntervalFrom > Model.RandomRequestIntervalTo) {
            Model.RandomRequestIntervalTo = Model.RandomRequestIntervalFrom;
          }
          break;
        }
        case "to": {
          if (Model.RandomRequestIntervalTo < Model.RandomRequestIntervalFrom) {
            Model.RandomRequestIntervalFrom = Model.RandomRequestIntervalTo;
          }      
          break;
        }        
      }
    }

    public HttpSettings Show() {
      // ShowDialog returns a nullable bool, so both false and null count as cancel and give null.
      var result = WindowFactory.SetupWindow(View).ShowDialog();
      return result != true ? null : CreateConfigFromModel(Model);
    }

    public Window GetWindow() => View;

    /// <summary>
    /// When saving is ticked, a failed save keeps the dialog open.
    /// </summary>
    private void Ok() {
      if (Model.SaveConfiguration) {
        if (!Save()) return;
      }
      View.DialogResult = true;
    }
    
    private Boolean Save() {
      // GetConfiguration is passed as the callback that turns a name into the element to store;
      // the bool result reports whether saving succeeded.
      return SolmeZaSettings.SaveConfiguration(SolmeZaSettings.Instance.HttpSettings, GetConfiguration, "");
    }

    /// <summary>
    /// Serializes the model's current values, not the settings the dialog was opened with.
    /// </summary>
    private XElement GetConfiguration(String name) {
      var configElement = new XElement("Configuration", new XAttribute("Name", name));
      var config = CreateConfigFromModel(Model);
      config.SerializeAsXml(configElement);
      return configElement;
    }
    
    private void Load() {
      var httpSettings = SolmeZaSettings.Instance.HttpSettings;
      // Snapshot list, so the rename and delete callbacks index the same elements the dialog
      // lists; an element without a Name shows a null name.
      var configurations = httpSettings.Elements("Configuration").ToList();
      var dialogController = new UISelectDialogController("Load configuration", configurations.Select(e => e.Attribute("Name")?.Value), (index, name) => {
        var config = configurations[index];
        var attrName = config.Attribute("Name");
        // Rename is skipped for elements that have no Name attribute.
        if (attrName == null) return;
        attrName.Value = name;
        SolmeZaSettings.Instance.Save();
      }, (index) => {
        var config = configurations[index];
        config.Remove();
        SolmeZaSettings.Instance.Save();
      });
      var result = dialogController.Select();
      if (!result.HasValue) return;
      // The chosen index is looked up again among the current Configuration elements and parsed
      // over fresh defaults.
      var configElement = httpSettings.Elements("Configuration").ElementAt(result.Value);
      var config = HttpSettings.Parse(configElement, new HttpSettings(), null);
      FillModelFromConfig(Model, config);
    }
    
    private void LoadPresetHeaders(UIHttpSettingsModel model) {
      model.PresetHeadersUserAgentBots = PresetHeaders.BuildUserAgentBots(model, "User-Agent"); 
      model.PresetHeadersUserAgentBrowsers = PresetHeaders.BuildUserAgentBrowsers(model, "User-Agent");
      model.PresetHeadersUserAgentDevices = PresetHeaders.BuildUserAgentDevices(model, "User-Agent"); 
    }
    
    private void BulkLoadProxies() {
      var dialogController = new UITextController("Format: Ip:Port:User:Password", "Bulk add proxies");      
      var result = dialogController.ShowDialog("", null);

      var proxies = result.Split(new [] { Environment.NewLine }, StringSplitOptions.None)
        .Select(line => line.Trim().Split(':'))
        .Where(tokens => tokens.Length > 0)
        .Select(tokens => new UIProxyModel {
          Address = tokens[0] + (tokens.Length > 1 ? ":" + tokens[1] : ""),
          User = tokens.Length > 2 ? tokens[2] : "", 
          Password = tokens.Length > 3 ? tokens[3] : ""
        });
      Model.Proxies.AddRange(proxies);
    }

    /// <summary>
    /// Once the form has entries, GET becomes POST and an empty content type becomes
    /// form-urlencoded; other methods are kept. Emptying the form changes nothing.
    /// </summary>
    private void ModelOnRequestFormChanged(object sender, NotifyCollectionChangedEventArgs e) {
      if (Model.RequestForm.Any()) {
        if (Model.RequestMethod == "GET") {
          Model.RequestMethod = "POST";
        }
        if (String.IsNullOrEmpty(Model.RequestContentType)) {          
          Model.RequestContentType = "application/x-www-form-urlencoded";
        }
      }
    }

    /// <summary>
    /// Drops proxies with no address and headers or form entries with no name.
    /// NameValueCollection.Add merges repeated keys, so two "Accept" rows with values a and b
    /// become one key whose value reads "a,b", and that value comes back as a single row when
    /// refilled.
    /// </summary>
    private HttpSettings CreateConfigFromModel(UIHttpSettingsModel viewModel) {
      return new HttpSettings {          
        Cache = viewModel.Cache,
        ShowStatusbar = viewModel.ShowStatusbar,
        Readable = viewModel.Readable,
        FailOnHttpError = viewModel.FailOnHttpError,
        CollectCookies = viewModel.CollectCookies,    
        RequestMethod = viewModel.RequestMethod,
        RequestContentType = viewModel.RequestContentType,
        RequestEncoding = viewModel.RequestEncoding,
        ResponseEncoding = viewModel.ResponseEncoding,
        AuthenticateUser = viewModel.AuthenticateUser,
        AuthenticatePassword = viewModel.AuthenticatePassword,
        IntervalBetweenRequestsRandomFrom = viewModel.RandomRequestIntervalFrom,
        IntervalBetweenRequestsRandomTo = viewModel.RandomRequestIntervalTo,
        IntervalBetweenRequestsIfSame = viewModel.RandomRequestIntervalOption,
        Proxies = viewModel.Proxies
          .Where(proxy => !String.IsNullOrEmpty(proxy.Address))          
          .Select(proxy => new HttpSettings.ProxySettings {
            Address = proxy.Address,
            User = proxy.User,
            Password = proxy.Password
          }).ToList(),
        
        RequestHeaders = viewModel.RequestHeaders
          .Where(header => !String.IsNullOrEmpty(header.Name))          
          .Aggregate(new NameValueCollection(), (seed, header) => { seed.Add(header.Name, header.Value); return seed; }),

        RequestForm = viewModel.RequestForm
          .Where(header => !String.IsNullOrEmpty(header.Param))          
          .Aggregate(new NameValueCollection(), (seed, header) => { seed.Add(header.Param, header.Value); return seed; }),          
      };
    }
    
    /// <summary>
    /// Refills from a default HttpSettings and then replaces whatever headers those defaults held
    /// with a single User-Agent row.
    /// </summary>
    private void ResetModel(UIHttpSettingsModel model, HttpSettings config) {
      FillModelFromConfig(model, config);
      AddDefaultUserAgentHeaderAfterReset(model);
    }

    private void AddDefaultUserAgentHeaderAfterReset(UIHttpSettingsModel model) {
      model.RequestHeaders = new ObservableCollection<UIRequestHeaderModel> {
        new UIRequestHeaderModel {
          Name = "User-Agent",
          Value = "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko"
        }
      };      
    }
    
    /// <summary>
    /// Overwrites every field and replaces each list with a new collection; a null list in the
    /// config gives an empty one.
    /// </summary>
    private void FillModelFromConfig(UIHttpSettingsModel model, HttpSettings config) {
      model.Cache = config.Cache;
      model.ShowStatusbar = config.ShowStatusbar;
      model.Readable = config.Readable;
      model.FailOnHttpError = config.FailOnHttpError;
      model.CollectCookies = config.CollectCookies;
      model.RequestMethod = config.RequestMethod;
      model.RequestContentType = config.RequestContentType;
      model.RequestEncoding = config.RequestEncoding;
      model.ResponseEncoding = config.ResponseEncoding;
      model.AuthenticateUser = config.AuthenticateUser;
      model.AuthenticatePassword = config.AuthenticatePassword;
      model.RandomRequestIntervalFrom = config.IntervalBetweenRequestsRandomFrom;
      model.RandomRequestIntervalTo = config.IntervalBetweenRequestsRandomTo;
      model.RandomRequestIntervalOption = config.IntervalBetweenRequestsIfSame;
      
      model.Proxies = new ObservableCollection<UIProxyModel>(
        config.Proxies?.Select(proxy => new UIProxyModel {
          Address = proxy.Address,
          User = proxy.User,
          Password = proxy.Password
        }) ?? Enumerable.Empty<UIProxyModel>()
      );

      model.RequestHeaders = new ObservableCollection<UIRequestHeaderModel>(
        config.RequestHeaders?
          .Cast<String>().Select(key => new UIRequestHeaderModel {
            Name = key,
            Value = config.RequestHeaders[key]
          }) ?? Enumerable.Empty<UIRequestHeaderModel>()
      );
      
      model.RequestForm = new ObservableCollection<UIRequestFormModel>(
        config.RequestForm?
          .Cast<String>().Select(key => new UIRequestFormModel {
            Param = key,
            Value = config.RequestForm[key]
          }) ?? Enumerable.Empty<UIRequestFormModel>()
      );
    }
  }
}
