/*
 * Signs a user in to Google through the Google auth library's authorization broker while a modal
 * dialog waits, then supplies the access token to request models, refreshing it first if it has
 * expired. Credentials go through XmlDataStore. When staying signed in, it keeps them as
 * DPAPI-encrypted JSON in the suite's XML settings. Otherwise it stores nothing and always reports
 * that no value exists. Login replaces the process-wide default web proxy with one built from the
 * stored proxy settings, and Logout puts the earlier proxy back. Refresh and AppendToModel read
 * the credential, so they need a completed Login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Google.Apis.Auth.OAuth2;
using SeoTools.UI;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.ViewModels;

namespace SeoTools.Connectors.Authenticators {
  public class GoogleOAuth2Authenticator : AbstractAuthenticator {
    /// <summary>
    /// Used when the configuration omits ClientId or ClientSecret.
    /// </summary>
    private const string DefaultClientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
    private const string DefaultClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";

    private string _Scope;
    private string _ClientId;
    private string _ClientSecret;
    private bool _IsAuthenticated;
    private bool _StayAuthenticated;
    private UserCredential _Credential;
    private Suite _Suite;
    private XmlDataStore _DataStore;
    private IWebProxy _originalDefaultWebRequestProxy;

    public GoogleOAuth2Authenticator(XElement xElement, Suite suite) {
      _Suite = suite;
      LoadConfig(xElement);
      // The credential is kept in one element named GoogleOAuth2Authenticator inside the suite's
      // settings element, and settings are saved after each write or removal.
      this._DataStore = new XmlDataStore(this._StayAuthenticated, this._Suite.GetXmlSetting(), "GoogleOAuth2Authenticator", () => SeoToolsSettings.Instance.Save());
    }

    public void LoadConfig(XElement xElement) {
      this._Scope = xElement.AttributeValueOrThrow<string>("Scope");
      this._ClientId = xElement.AttributeValueOrDefault<string>("ClientId");
      this._ClientSecret = xElement.AttributeValueOrDefault<string>("ClientSecret");
      this._StayAuthenticated = xElement.AttributeValueOrDefault<bool>("StayAuthenticated", true);
    }

    public override bool IsAuthenticated() {
      return this._IsAuthenticated;
    }

    public override Task Login(CancellationTokenSource cancellationTokenSource) {
      try {
        var scopes = new[] {this._Scope};

        var clientSecrets = new ClientSecrets {
          ClientId = _ClientId ?? DefaultClientId,
          ClientSecret = _ClientSecret ?? DefaultClientSecret
        };

        // Cancelling this source after the dialog closes stops both the broker request and its
        // continuation, whether the user cancelled or sign-in finished.
        var token = new CancellationTokenSource();
        var dialog = new UIOAuthController(_Suite.Title, token);

        // The default proxy in place before the first Login is remembered so that Logout can restore it.
        if (_originalDefaultWebRequestProxy == null) {
          _originalDefaultWebRequestProxy = WebRequest.DefaultWebProxy;
        }
        UIProxyModel proxy = SeoToolsSettings.Instance.StoreProxy;
        WebProxy webProxy;
        // With a configured proxy, its server and credentials are used. With NoProxy, an empty
        // WebProxy that uses the default credentials is set instead.
        if (proxy.Mode != UIProxyModel.ProxyMode.NoProxy) {
          webProxy = new WebProxy(proxy.Server);
          webProxy.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
        }
        else {
          webProxy = new WebProxy();
          webProxy.UseDefaultCredentials = true;
        }

        // This changes the proxy for every WebRequest in the process that relies on the default,
        // not only for this sign-in.
        WebRequest.DefaultWebProxy = webProxy;
        Exception brokerError = null;
        // The user id given to the broker is a fixed string; XmlDataStore ignores keys in any case
        // and keeps a single value.
        GoogleWebAuthorizationBroker.AuthorizeAsync(
          clientSecrets,
          scopes,
          "foo",
          token.Token,
          this._DataStore
        ).ContinueWith(task => {
          // If the broker failed, the error is kept for reporting after the dialog closes and
          // _Credential stays null.
          try {
            _Credential = task.Result;
          }
          catch (AggregateException e) {
            brokerError = e.InnerException ?? e;
          }
          // Closing is queued on the dispatcher of the thread that owns the window.
          dialog.GetWindow().Dispatcher.BeginInvoke((Delegate) new Action(dialog.Close));
        }, token.Token);
        // ShowDialog blocks until the dialog closes, either from the continuation above or because
        // the user closed it.
        dialog.ShowDialog();
        token.Cancel();
        if (brokerError != null) {
          throw brokerError;
        }

        // A null credential here means the user closed the dialog before the broker finished, or
        // the broker failed.
        if (_Credential == null) {
          throw new CancelledException();
        }

        this._IsAuthenticated = true;
        dialog.Close();
      }
      catch (CancelledException) {
        throw;
      }
      catch (Exception e) {
        SeoToolsUtils.Error($"{nameof(GoogleOAuth2Authenticator)}.{nameof(this.Login)}", null, e, null, true);
        throw new CancelledException();
      }

      return Task.CompletedTask;
    }

    public override void Logout() {
      this._IsAuthenticated = false;
      try {
        // Revocation errors are ignored, including the null reference when no credential was ever
        // obtained, so local sign-out always goes ahead.
        this._Credential.RevokeTokenAsync(CancellationToken.None).Wait();
      }
      catch (Exception) {
        // ignore
      }

      // ClearAsync removes the element and saves the settings synchronously, so nothing is lost by
      // not awaiting it.
      _DataStore.ClearAsync();
      _Credential = null;
      // Restored only if a Login captured a proxy; otherwise the current default is left as it is.
      if (_originalDefaultWebRequestProxy != null) {
        WebRequest.DefaultWebProxy = _originalDefaultWebRequestProxy;
        _originalDefaultWebRequestProxy = null;
      }
    }

    public async Task Refresh() {
      // Only an expired token is refreshed. A refresh failure is reported and surfaces as
      // CancelledException, the same as a failed Login.
      if (this._Credential.Token.IsExpired(Google.Apis.Util.SystemClock.Default)) {
        try {
          var token = new CancellationTokenSource();
          await _Credential.RefreshTokenAsync(token.Token);
        }
        catch (Exception e) {
          SeoToolsUtils.Error($"{nameof(GoogleOAuth2Authenticator)}.{nameof(this.Refresh)}", null, e, null, true);
          throw new CancelledException();
        }
      }
    }

    public override async Task AppendToModel(Dictionary<string, object> model) {
      // Refreshing first means the model never receives a token that the credential already
      // considers expired.
      await this.Refresh();

      var dynamic = new DynamicDictionary(new Dictionary<string, object> {
        {"AccessToken", this._Credential.Token.AccessToken},
      });

      model.Add("Authenticator", dynamic);
    }
  }
  
  /// <summary>
  /// A Google auth library data store that keeps one value, whatever its key, as DPAPI-encrypted
  /// JSON in a single element of the given settings root. It calls onChange after each write or
  /// removal so the owner can save the settings.
  /// </summary>
  public class XmlDataStore : Google.Apis.Util.Store.IDataStore {
    private readonly bool _stayAuthenticated;
    private readonly XElement _xRoot;
    private readonly string _identifier;
    private readonly Action _onChange;

    public XmlDataStore(bool stayAuthenticated, XElement xRoot, string identifier, Action onChange) {
      this._stayAuthenticated = stayAuthenticated;
      this._xRoot = xRoot;
      this._identifier = identifier;
      this._onChange = onChange;
    }

    public Task StoreAsync<T>(string key, T value) {
      // When not staying signed in, writes are dropped and the credential exists only in memory.
      if (_stayAuthenticated) {
        var jsonValue = Google.Apis.Json.NewtonsoftJsonSerializer.Instance.Serialize(value);
        var encryptedValue = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(jsonValue), SeoToolsSettings.ProtectEntropy, DataProtectionScope.CurrentUser));
        var xValue = new XElement(_identifier, encryptedValue);
        XmlUtils.ReplaceOrAdd(this._xRoot, xValue);
        _onChange();
      }
      return Task.Delay(0);
    }
    public Task DeleteAsync<T>(string key) {
      // Deletes the stored value whatever the key and whatever the stay-signed-in setting.
      _Remove();
      return Task.Delay(0);
    }
    public Task<T> GetAsync<T>(string key) {
      var tcs = new TaskCompletionSource<T>();
      // Returns default(T) when not staying signed in, when no element exists, or when the stored
      // value cannot be decrypted or parsed, so callers see a missing value rather than an error.
      if (!_stayAuthenticated) {
        tcs.SetResult(default(T));
        return tcs.Task;
      }
      var xAuthenticator = this._xRoot.Elements().FirstOrDefault(e => e.Name == _identifier);
      if (xAuthenticator == null) {
        tcs.SetResult(default(T));
        return tcs.Task;
      }
      try {
        var encryptedValue = xAuthenticator.Value;
        var jsonValue = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encryptedValue), SeoToolsSettings.ProtectEntropy, DataProtectionScope.CurrentUser));
        tcs.SetResult(Google.Apis.Json.NewtonsoftJsonSerializer.Instance.Deserialize<T>(jsonValue));
      }
      catch (Exception) {
        tcs.SetResult(default(T));
      }

      return tcs.Task;
    }
    public Task ClearAsync() {
      _Remove();
      return Task.Delay(0);
    }

    private void _Remove() {
      // Removes every matching element, then notifies the owner so the change is saved.
      this._xRoot.Elements().Where(e => e.Name == _identifier).Remove();
      _onChange();
    }
  }
}
