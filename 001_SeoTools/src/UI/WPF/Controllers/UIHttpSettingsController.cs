using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using SeoTools.Networking;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels.UIHttpSettings;
using SeoToolsUI.Views;
using PresetHeaders = SeoToolsUI.ViewModels.UIHttpSettings.PresetHeaders;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIHttpSettingsController : ControllerBase
    {
        readonly SeoToolsUI.Views.UIHttpSettingsWindow _view;
        readonly SeoToolsUI.ViewModels.UIHttpSettings.UIHttpSettingsModel _model;

        SeoToolsUI.Views.UIHttpSettingsWindow View { get { return _view; } }
        SeoToolsUI.ViewModels.UIHttpSettings.UIHttpSettingsModel Model { get { return _model; } }


        public UIHttpSettingsController(HttpSettings httpSettings,
            bool readable = false,
            bool cache = true,
            bool failOnHttpError = true,
            bool showStatusbar = false,
            bool isGlobal = false,
            UIResultMode resultMode = UIResultMode.ConfigureManually)
        {
            _model = new UIHttpSettingsModel(
                new DelegateCommand(_ => Save(), null),
                new DelegateCommand(_ => OnCancel(), null),
                new DelegateCommand(_ => SaveSettings(), null),
                new DelegateCommand(_ => LoadFromFile(), null),
                new DelegateCommand(_ => Reset(), null),
                new DelegateCommand(_ => AddCurrentProxySettingsFromIE(), null),
                new DelegateCommand(_ => SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_PURCHASE_PROXIES), null),
                new DelegateCommand(item => AdjustRandomRequestInterval((string) item), null),
                new DelegateCommand(_ => HttpUtils.OpenLocalProxySettings(Model.ProxySettings), null)
            )
            {
                //should be first before others
                IsGlobal = isGlobal,
                IsReadableEnabled = readable,
                IsCacheEnabled = cache,
                IsShowStatusbarEnabled = showStatusbar,
                IsFailOnHttpErrorEnabled = failOnHttpError,
                ResultMode = resultMode,
                RequestMethods = new ObservableCollection<string> { "GET", "POST", "PUT", "HEAD" },
                RequestContentTypes = new ObservableCollection<string>
                {
                    "",
                    "application/json",
                    "application/x-www-form-urlencoded",
                    "text/xml",
                    "text/plain",
                    "multipart/form-data"
                },
                Encodings =
                    new ObservableCollection<string>
                    {
                        "",
                        "Big5",
                        "iso-2022-kr",
                        "Shift_JIS",
                        "Windows-1251",
                        "Windows-1252",
                        "Windows-1253",
                        "Windows-1254",
                        "Windows-1255",
                        "Windows-1256",
                        "Windows-1257",
                        "Windows-1258",
                        "ISO-8859-1",
                        "ISO-8859-2",
                        "ISO-8859-3",
                        "ISO-8859-4",
                        "ISO-8859-5",
                        "ISO-8859-6",
                        "UTF-7",
                        "UTF-8",
                        "UTF-16"
                    },
                ProxySettings = SeoToolsSettings.Instance.StoreProxy
            };

            // Runs before the RequestFormChanged handler is attached, so loading a form here does
            // not force POST or a content type.
            Load(Model, httpSettings);

            LoadPresetHeaders(Model);

            // Any form field forces POST, and sets url-encoded only when no content type is
            // chosen, so an existing content type is kept. Clearing the form does not change the
            // method back.
            Model.RequestFormChanged +=
                (_, __) =>
                {
                    if (Model.RequestForm.Any())
                    {
                        if (Model.RequestMethod != "POST")
                            Model.RequestMethod = "POST";

                        if (string.IsNullOrEmpty(Model.RequestContentType))
                            Model.RequestContentType = "application/x-www-form-urlencoded";
                    }
                };

            _view = new UIHttpSettingsWindow { DataContext = Model };
        }

        void LoadPresetHeaders(UIHttpSettingsModel model)
        {
            model.PresetHeadersUserAgentBots = PresetHeaders.BuildUserAgentBots(model, "Mozilla/5.0 AppEngine-Google; (+http://code.google.com/appengine; appid: s~your-app-id)");
            model.PresetHeadersUserAgentBrowsers = PresetHeaders.BuildUserAgentBrowsers(model, "Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53");
            model.PresetHeadersUserAgentDevices = PresetHeaders.BuildUserAgentDevices(model, "Mozilla/5.0 (Linux; Android 4.4.2; SAMSUNG SGH-I537 Build/KOT49H) AppleWebKit/537.36 (KHTML, like Gecko) SamsungBrowser/1.5 Chrome/28.0.1500.94 Mobile Safari/537.36");
        }

        /// <summary>
        /// Keeps From &lt;= To after either bound changes. "up" means From was raised: with From 5
        /// and To 3, To becomes 5. "down" means To was lowered: with From 5 and To 3, From becomes
        /// 3. Any other value is ignored.
        /// </summary>
        void AdjustRandomRequestInterval(string item)
        { 
            if (item == null)
                return;
            if (item == "up")
            { 
                if (Model.RandomRequestIntervalFrom > Model.RandomRequestIntervalTo)
                    Model.RandomRequestIntervalTo = Model.RandomRequestIntervalFrom; 
            }
            else if (item == "down")
            { 
                if (Model.RandomRequestIntervalTo < Model.RandomRequestIntervalFrom)
                    Model.RandomRequestIntervalFrom = Model.RandomRequestIntervalTo; 
            }                
        }

        public HttpSettings Show()
        {
            // Returns null on cancel or when the window is closed, since ShowDialog then yields
            // false or null.
            return WindowFactory.SetupWindow(View).ShowDialog() == true ? GetCurrentSettings() : null;
        }


        void Save()
        {
            if (Model.SaveConfiguration)
            {
                // When saving the configuration fails, the dialog stays open and no result is
                // returned.
                if (!SaveSettings())
                    return;
            }

            // Setting DialogResult on the modal window closes it and makes ShowDialog return this
            // value.
            View.DialogResult = true;
        }

        bool SaveSettings()
        {
            return SeoToolsSettings.SaveConfiguration(
                SeoToolsSettings.Instance.HttpSettings,
                name =>
                {
                    // Each saved setup is a "config" element with a "name" attribute. LoadFromFile
                    // looks them up by these same names.
                    var config = new XElement("config", new XAttribute("name", name));
                    GetCurrentSettings().SerializeAsXml(config);
                    return config;
                }, "");
        }

        void LoadFromFile()
        {
            XElement root = SeoToolsSettings.Instance.HttpSettings;
            List<XElement> configs = root.Elements("config").ToList();
            int? selected =
                new UISelectDialogController("Load http settings", configs.Select(element =>
                {
                    // Unnamed configs still yield an entry (null), which keeps the dialog's
                    // indexes aligned with configs.
                    XAttribute att = element.Attribute("name");
                    return att == null ? null : att.Value;
                }),
                    (i, value) =>
                    {
                        // The index refers to the configs snapshot, which a delete keeps in step with the dialog.
                        // A rename writes straight into the shared settings XML and saves it
                        // immediately.
                        XAttribute att = configs.ElementAt(i).Attribute("name");
                        if (att == null)
                            return;
                        att.Value = value;
                        SeoToolsSettings.Instance.Save();
                    },
                    (i) =>
                    {
                        // Deleting also saves at once, so cancelling the dialog afterwards does
                        // not bring the entry back.
                        configs.ElementAt(i).Remove();
                        configs.RemoveAt(i);
                        SeoToolsSettings.Instance.Save();
                    }
                ).Select();

            if (selected == null)
                return;

            // Reads the config children again instead of using configs, so elements removed in the
            // dialog are not counted when mapping the selected index.
            XElement config = root.Elements("config").ElementAt(selected.Value);

            // Uses Load rather than LoadFrom, so the stored headers are kept and no placeholder is
            // added.
            Load(Model, HttpSettings.Parse(config, new HttpSettings(), (Func<string, string>) null));
        }

        void Reset()
        {
            // Unlike the initial load and loading a saved setup, reset also puts in the
            // placeholder header.
            LoadFrom(Model, new HttpSettings());
        }

        void SetDefaultRequestHeader(UIHttpSettingsModel model)
        {
            const string nameDefaultRequestHeader = "Param";
            const string valueDefaultRequestHeader = "value";
            var newRequestHeaders = new ObservableCollection<UIRequestHeaderModel>();
            var newItem = new UIRequestHeaderModel { Name = nameDefaultRequestHeader, Value = valueDefaultRequestHeader };
            newRequestHeaders.Add(newItem);
            model.RequestHeaders = newRequestHeaders;
        }

        void AddCurrentProxySettingsFromIE()
        {
            var inputBox = new UITextController("Works only with WinInet proxy settings! Format: ip:port:user:pass i.e. '127.0.0.1:8888:user:pass' (without quotes) or just 'ip:port'.", "Add proxy string");
            string text = inputBox.ShowDialog("", null); 
            Model.Proxies.AddRange(
                text.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .Select(x => x.Trim().Split(':'))
                .Where(x => x.Length > 0)
                .Select(x=>new UIProxyModel
                {
                    Address = x[0] + (x.Length > 1 ? ":" + x[1] : ""),
                    User = x.Length > 2 ? x[2] : "",
                    Password = x.Length > 3 ? x[3] : ""
                })
            );
        }

        void OnCancel()
        {
            View.DialogResult = false;
        }


        HttpSettings GetCurrentSettings()
        {
            // Rows with an empty proxy address, header name or form param are left out of the
            // result.
            return new HttpSettings
            {
                Cache = Model.Cache,
                ShowStatusbar = Model.ShowStatusbar,
                Readable = Model.Readable,
                FailOnHttpError = Model.FailOnHttpError,
                CollectCookies = Model.CollectCookies,
                RequestMethod = Model.RequestMethod,
                RequestContentType = Model.RequestContentType,
                RequestEncoding = Model.RequestEncoding,
                ResponseEncoding = Model.ResponseEncoding,
                AuthenticateUser = Model.AuthenticateUser,
                AuthenticatePassword = Model.AuthenticatePassword,
                IntervalBetweenRequestsRandomFrom = Model.RandomRequestIntervalFrom,
                IntervalBetweenRequestsRandomTo = Model.RandomRequestIntervalTo,
                IntervalBetweenRequestsIfSame = Model.RandomRequestIntervalOption,

                Proxies = Model.Proxies.Where(item => !string.IsNullOrEmpty(item.Address)).Select(item => new HttpSettings.ProxySettings
                {
                    Address = item.Address,
                    User = item.User,
                    Password = item.Password
                }).ToList(),

                RequestHeaders = Model.RequestHeaders.Where(header => !string.IsNullOrEmpty(header.Name)).Aggregate(new NameValueCollection(), (current, header) =>
                {
                    // NameValueCollection.Add merges repeated names into one comma-separated
                    // value. Reloading therefore shows duplicate headers as a single row.
                    current.Add(header.Name, header.Value);
                    return current;
                }),

                RequestForm = Model.RequestForm.Where(form => !string.IsNullOrEmpty(form.Param)).Aggregate(new NameValueCollection(), (current, form) =>
                {
                    // Repeated form params are merged the same way as headers.
                    current.Add(form.Param, form.Value);
                    return current;
                })
            };
        }

        void LoadFrom(UIHttpSettingsModel model, HttpSettings httpSettings)
        {
            Load(model, httpSettings);
            // Runs after Load, so the placeholder replaces every header Load has just set.
            SetDefaultRequestHeader(model);
        }

        void Load(UIHttpSettingsModel model, HttpSettings httpSettings)
        {
            model.Cache = httpSettings.Cache;
            model.ShowStatusbar = httpSettings.ShowStatusbar;
            model.Readable = httpSettings.Readable;
            model.FailOnHttpError = httpSettings.FailOnHttpError;
            model.CollectCookies = httpSettings.CollectCookies;
            model.RequestMethod = httpSettings.RequestMethod;
            model.RequestContentType = httpSettings.RequestContentType;
            model.RequestEncoding = httpSettings.RequestEncoding;
            model.ResponseEncoding = httpSettings.ResponseEncoding;
            model.AuthenticateUser = httpSettings.AuthenticateUser;
            model.AuthenticatePassword = httpSettings.AuthenticatePassword;
            model.RandomRequestIntervalFrom = httpSettings.IntervalBetweenRequestsRandomFrom;
            model.RandomRequestIntervalTo = httpSettings.IntervalBetweenRequestsRandomTo;
            model.RandomRequestIntervalOption = httpSettings.IntervalBetweenRequestsIfSame;

            // A null collection in the settings becomes an empty list, so the views always bind to
            // a non-null collection.
            model.Proxies = httpSettings.Proxies == null ? new ObservableCollection<UIProxyModel>() :
                new ObservableCollection<UIProxyModel>(httpSettings.Proxies.Select(item => new UIProxyModel
                {
                    Address = item.Address,
                    User = item.User,
                    Password = item.Password
                }));

            // The indexer returns all values for a key joined by commas, so each key becomes
            // exactly one row.
            model.RequestHeaders = httpSettings.RequestHeaders == null ? new ObservableCollection<UIRequestHeaderModel>() :
                new ObservableCollection<UIRequestHeaderModel>(httpSettings.RequestHeaders.Cast<string>().Select(key => new UIRequestHeaderModel
                {
                    Name = key,
                    Value = httpSettings.RequestHeaders[key]
                }));

            model.RequestForm = httpSettings.RequestForm == null ? new ObservableCollection<UIRequestFormModel>() :
                new ObservableCollection<UIRequestFormModel>(httpSettings.RequestForm.Cast<string>().Select(key => new UIRequestFormModel
                {
                    Param = key,
                    Value = httpSettings.RequestForm[key]
                }));
        }

        public Window GetWindow()
        {
            return View;
        }
    }
}
