/*
 * Signs a user in through a browser flow that yields a single token string, and hands that token
 * to request models. When staying signed in, it keeps the token encrypted for the current Windows
 * user in the suite's XML settings. Login tries the stored token once per instance and opens the
 * browser only when no usable token is found. Logout calls the optional logout URL and deletes the
 * stored copy. The settings element is read lazily, on the first load, save or removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.UI;
using SeoTools.Utils;

namespace SeoTools.Connectors.Authenticators {
  public class DefaultOAuthAuthenticator : AbstractAuthenticator {
    private readonly Suite _suite;
    private string _authUrl;
    private string _logoutUrl;
    private string _tokenName;
    private string _token;
    private string _customAuthFlow;
    private bool _stayAuthenticated;
    private readonly Lazy<XElement> _xSettingsRoot;

    public DefaultOAuthAuthenticator(XElement xElement, Suite suite) {
      _suite = suite;
      LoadConfig(xElement);
      _xSettingsRoot = new Lazy<XElement>(() => _suite.GetXmlSetting());
    }

    public void LoadConfig(XElement xElement) {
      this._authUrl = xElement.AttributeValueOrThrow<string>("AuthUrl");
      this._logoutUrl = xElement.AttributeValueOrDefault<string>("LogoutUrl");
      this._tokenName = xElement.AttributeValueOrThrow<string>("TokenName");
      // Defaults to true, so the token is stored unless the configuration sets StayAuthenticated
      // to false.
      _stayAuthenticated = xElement.AttributeValueOrDefault<bool>("StayAuthenticated", true);
      _customAuthFlow = xElement.AttributeValueOrDefault<string>("CustomAuthFlow");
    }

    public override bool IsAuthenticated() {
      return !string.IsNullOrEmpty(this._token);
    }

    /// <summary>
    /// Set after the first successful read from settings, so later Login calls, such as one after
    /// Logout, skip the stored token and go straight to the browser.
    /// </summary>
    private bool _tokenLoaded;

    public override Task Login(CancellationTokenSource cancellationTokenSource) {
      if (!_tokenLoaded) {
        if (_stayAuthenticated) {
          try {
            _LoadToken();
            _tokenLoaded = true;
            if (IsAuthenticated()) {
              return Task.CompletedTask;
            }
          }
          catch (Exception) {
            // A stored value that cannot be decoded or decrypted is discarded and its element
            // removed, so the next attempt does not hit the same value.
            _token = null;
            _RemoveToken();
            _tokenLoaded = false;
          }
        }
      }

      var authenticator = new OAuthAuthenticator(_tokenName, _customAuthFlow);
      // The browser result always replaces the token; an empty result leaves IsAuthenticated
      // false, and _SaveToken then clears any stored copy.
      _token = authenticator.AuthenticateInBrowser(this._authUrl, _suite.Title);
      if (_stayAuthenticated) {
        _SaveToken();
      }

      return Task.CompletedTask;
    }

    public override void Logout() {
      if (!string.IsNullOrEmpty(this._logoutUrl)) {
        // The logout URL is a format string whose {0} receives the URL-encoded token.
        var requestUrl = string.Format(this._logoutUrl, System.Net.WebUtility.UrlEncode(this._token));
        using (var client = new WebClientWithProxy()) {
          client.DownloadString(requestUrl);
        }
      }

      // The token is cleared in memory and in settings even when no logout URL is configured.
      this._token = null;
      _RemoveToken();
    }

    public override Task AppendToModel(Dictionary<string, object> model) {
      var dynamic = new DynamicDictionary(new Dictionary<string, object> {
        {"Token", this._token},
      });

      // Dictionary.Add throws if the model already holds an Authenticator entry, so a model can
      // take only one authenticator.
      model.Add("Authenticator", dynamic);
      return Task.CompletedTask;
    }

    private void _LoadToken() {
      _token = null;
      var xToken = _xSettingsRoot.Value.Elements().FirstOrDefault(e => e.Name == "DefaultOAuthAuthenticator");

      if (xToken != null) {
        var encryptedValue = xToken.Value;
        // Reverses _SaveToken: Base64 text, then DPAPI decryption under the current-user scope
        // with the shared entropy, then UTF-16 decoding. A bad value throws into Login's catch.
        _token = Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encryptedValue), SeoToolsSettings.ProtectEntropy, DataProtectionScope.CurrentUser));
      }
    }

    private void _SaveToken() {
      if (string.IsNullOrEmpty(_token)) {
        _RemoveToken();
        return;
      }

      var encryptedValue = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(_token), SeoToolsSettings.ProtectEntropy, DataProtectionScope.CurrentUser));
      var xValue = new XElement("DefaultOAuthAuthenticator", encryptedValue);
      XmlUtils.ReplaceOrAdd(_xSettingsRoot.Value, xValue);
      // Settings are saved right away, so the token survives a restart.
      SeoToolsSettings.Instance.Save();
    }

    private void _RemoveToken() {
      // Removes every element with this name, not just the first, and saves the settings even when
      // none was found.
      _xSettingsRoot.Value.Elements().Where(e => e.Name == "DefaultOAuthAuthenticator").Remove();
      SeoToolsSettings.Instance.Save();
    }
  }
}
