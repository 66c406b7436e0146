using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors.Authenticators
{
    public class DefaultOAuthAuthenticator : AbstractAuthenticator
    {
        readonly Suite _suite;
        string _authUrl;
        string _callbackListenerUrl;
        string _loginUrl;
        string _accessToken;
        string _logoutUrl;
        bool _shouldStoreAccessToken;
        bool _hasLoadedStoredToken;
        readonly Lazy<XElement> _localStorageKey;

        public DefaultOAuthAuthenticator(XElement xElement, Suite suite)
        {
            _suite = suite;

            LoadConfig(xElement);

            // Deferred so the suite's settings element is only fetched once a token is first
            // loaded, stored or cleared.
            _localStorageKey = new Lazy<XElement>(() => _suite.GetXmlSetting());
        }

        public void LoadConfig(XElement xElement)
        {
            _loginUrl = XmlUtils.AttributeValueOrThrow<string>(xElement, "LoginUrl");
            _logoutUrl = XmlUtils.AttributeValueOrDefault<string>(xElement, "LogoutUrl");
            _authUrl = XmlUtils.AttributeValueOrThrow<string>(xElement, "AuthUrl");
            // Tokens are persisted unless the attribute explicitly says false.
            _shouldStoreAccessToken = XmlUtils.AttributeValueOrDefault<bool>(xElement, "ShouldStoreAccessToken", true);
            _callbackListenerUrl = XmlUtils.AttributeValueOrDefault<string>(xElement, "CallbackListenerUrl");
        }

        public override bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(_accessToken);
        }

        public override async Task Login(CancellationTokenSource cancellationTokenSource)
        {
            // The stored token is read at most once per instance. After that, later logins go
            // straight to the browser.
            if (!_hasLoadedStoredToken && _shouldStoreAccessToken)
            {
                try
                {
                    LoadStoredAccessToken();
                    _hasLoadedStoredToken = true;
                    if (IsAuthenticated())
                    {
                        return;
                    }
                }
                catch (Exception)
                {
                    // A stored value that no longer decodes or decrypts is deleted, and the flag
                    // reset, so the next login retries the browser flow instead of failing again.
                    _accessToken = null;
                    ClearStoredAccessToken();
                    _hasLoadedStoredToken = false;
                }
            }
            var authenticator = new OAuthAuthenticator(_authUrl, _callbackListenerUrl);

            _accessToken = authenticator.AuthenticateInBrowser(_loginUrl, _suite.Title);

            if (_shouldStoreAccessToken)
            {
                StoreAccessToken();
            }
        }

        private void LoadStoredAccessToken()
        {
            // Cleared first so that a missing entry leaves the authenticator logged out rather
            // than keeping an earlier token.
            _accessToken = null;
            var tokenConfig = _localStorageKey.Value.Elements()
                .FirstOrDefault(e => e.Name == $"{nameof(_accessToken)}");
            if (tokenConfig != null)
            {
                var encryptedAccessToken = tokenConfig.Value;
                // Must use the same UTF-16 encoding, entropy and current-user scope as
                // StoreAccessToken, or decryption fails.
                _accessToken = Encoding.Unicode.GetString(
                    ProtectedData.Unprotect(
                        Convert.FromBase64String(encryptedAccessToken),
                        SeoToolsSettings.ProtectionEntropy,
                        DataProtectionScope.CurrentUser));
            }
        }

        public override void Logout()
        {
            if (!string.IsNullOrEmpty(_logoutUrl))
            {
                // The logout address is a format string whose {0} receives the URL-encoded token.
                // If this request throws, the token and stored copy are kept.
                var logoutUrl = string.Format(_logoutUrl, WebUtility.UrlEncode(_accessToken));
                using (var webClient = new WebClientWithProxy())
                {
                    webClient.DownloadString(logoutUrl);
                }
            }
            _accessToken = null;
            ClearStoredAccessToken();
        }
        
        public override Task AppendToModel(Dictionary<string, object> model)
        {
            // Dictionary.Add throws if the key already exists, so this can only be called once per
            // model.
            model.Add(nameof(IAnalyticsConnector), new DynamicDictionary(new Dictionary<string, object>()
            {
                { nameof(_accessToken), _accessToken }
            }));
            return Task.CompletedTask;
        }

        private void StoreAccessToken()
        {
            // An empty browser result removes any older stored token rather than saving an empty
            // one.
            if (string.IsNullOrEmpty(_accessToken))
            {
                ClearStoredAccessToken();
                return;
            }

            var encryptedAccessToken = Convert.ToBase64String(
                ProtectedData.Protect(
                    Encoding.Unicode.GetBytes(_accessToken),
                    SeoToolsSettings.ProtectionEntropy,
                    DataProtectionScope.CurrentUser));

            // The stored element is named after the field, so renaming the field orphans tokens
            // already saved.
            var tokenConfig = new XElement($"{nameof(_accessToken)}", encryptedAccessToken);
            XmlUtils.ReplaceOrAdd(_localStorageKey.Value, tokenConfig);
            SeoToolsSettings.Instance.Save();
        }

        private void ClearStoredAccessToken()
        {
            _localStorageKey.Value.Elements().Where(e => e.Name == $"{nameof(_accessToken)}")
                .Remove();
            SeoToolsSettings.Instance.Save();
        }
    }
}
