using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Newtonsoft.Json;
using SeoTools.Utils;
using SeoTools.UI;
using SeoTools.UI.WPF.Controllers;
using BrabeRio;
using SeoTools.Store.API;
using SeoToolsOAuthCommon;
using static SeoTools.Utils.XmlUtils;
using static BrabeRio.SignalRClient;
using String = System.String;

namespace SeoTools.Connectors.Authenticators {
    public class SeoToolsAuthenticator : AbstractAuthenticator {
        private readonly Suite _suite;
        private string _storeApi;
        private string _accessToken;
        private string _refreshToken;
        private string _userId;
        private DateTime? _expiresAt;
        private string _oauth1_token;
        private string _oauth1_token_secret;
        private string _consumerKey;
        private string _consumerSecret;
        private bool _pingOnStartup;
        private readonly Lazy<XElement> _element;
        private bool _busy;
        private UIOAuthController _controller;
        private readonly string _storeUrl;

        /// <summary>
        /// Built once when the type is initialised, so later changes to the store proxy settings
        /// are not picked up until restart. The same proxy is passed to the SignalR connection.
        /// </summary>
        private static readonly WebProxy Proxy = SeoToolsSettings.Instance.StoreProxy.Mode ==
                                        SeoToolsUI.ViewModels.UIProxyModel.ProxyMode.System
            ? new WebProxy { UseDefaultCredentials = true }
            : new WebProxy(SeoToolsSettings.Instance.StoreProxy.Server) {
                Credentials = new NetworkCredential(SeoToolsSettings.Instance.StoreProxy.Username,
                    SeoToolsSettings.Instance.StoreProxy.Password)
            };

        private static readonly HttpClient _httpClient =
            new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = Proxy });

        static SeoToolsAuthenticator() {
            _httpClient.DefaultRequestHeaders.Clear();
        }

        public SeoToolsAuthenticator(XElement xml, Suite suite) {
            _storeUrl = "https://store.example";
            XmlSettings(xml);
            _suite = suite;
            // Lazy, so the suite's XML setting is fetched on first use rather than during
            // construction.
            _element = new Lazy<XElement>(XmlSetting);
        }

        private void XmlSettings(XElement xml) {
            // store_api is sent as the authenticator type and is the last path segment of the
            // refresh and revoke URLs.
            _storeApi = xml.AttributeValueOrThrow<string>("store_api");
            // Defaults to true. When false, stored tokens are neither loaded on Login nor saved
            // after sign-in.
            _pingOnStartup = xml.AttributeValueOrDefault<bool>("ping_startup", true);
        }

        public override bool IsAuthenticated() {
            // Either an OAuth 2 access token or an OAuth 1 token counts as signed in. Expiry is
            // not checked here, and expired tokens are refreshed in AppendToModel.
            return !string.IsNullOrEmpty(_accessToken) || !string.IsNullOrWhiteSpace(_oauth1_token);
        }

        public override async Task Login(CancellationTokenSource cancellationTokenSource) {
            var coordinator = new LoginCoordinator {
                Authenticator = this,
                CancellationSource = cancellationTokenSource
            };

            // Stored tokens are loaded only on the first Login. After that _busy stays true, so
            // later calls skip straight to a fresh sign-in. If decoding fails (another Windows
            // user, bad base64, bad date), the stored tokens are removed and _busy stays false, so
            // the next call tries loading again.
            if (!_busy && _pingOnStartup) {
                try {
                    LoadXmlSettings();
                    _busy = true;
                    if (IsAuthenticated())
                        return;
                } catch (Exception) {
                    _accessToken = null;
                    SaveEmptyXmlSettings();
                    _busy = false;
                }
            }

            // A new id for each attempt, so notifications left over from earlier attempts are
            // ignored by the handlers.
            coordinator.RequestId = Guid.NewGuid();

            if (SeoTools.Store.StoreManager.Instance.Activation == null) {
                MessageBox.Show("A valid activation is required to sign in.", "Sign in");
                return;
            }

            // An expired activation is removed, so the next attempt stops at the "activation
            // required" check.
            if (SeoTools.Store.StoreManager.Instance.Activation.Expires < DateTime.Now) {
                MessageBox.Show(
                    string.Format("Your activation expired on {0}.",
                        (object)SeoTools.Store.StoreManager.Instance.Activation.Expires) +
                    Environment.NewLine + Environment.NewLine + "Please renew the activation and try again.",
                    "Sign in");
                SeoTools.Store.StoreManager.Instance.RemoveActivation();
                return;
            }

            _controller = new UIOAuthController(_suite.Title, coordinator.CancellationSource);
            // Runs while the modal dialog below is showing. The notification handlers close the
            // dialog on success, and Login returns only after it closes.
            coordinator.ConnectAsync();
            _controller.ShowDialog();
        }

        private void OAuthClientComplete(OAuthClientNotificationCompleteEventArgs e) {
            _accessToken = e.AccessToken;
            // Keeps the previous refresh token and user id when the notification carries none, so
            // a refresh that returns only a new access token keeps the old refresh token.
            _refreshToken = string.IsNullOrWhiteSpace(e.RefreshToken) ? _refreshToken : e.RefreshToken;
            _userId = string.IsNullOrWhiteSpace(e.UserId) ? _userId : e.UserId;
            // RoundtripKind keeps the offset or "Z" from the ISO 8601 text, so a "Z" value parses
            // with Kind Utc. A missing expiry leaves null, and then RefreshAccessToken never
            // refreshes.
            _expiresAt = !string.IsNullOrWhiteSpace(e.ExpiresAtUtc)
                ? (DateTime?)DateTime
                    .Parse(e.ExpiresAtUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                : null;

            // Tokens are written to the settings only when ping_startup is on. Otherwise they last
            // only for this session.
            if (_pingOnStartup)
                SaveXmlSettings();
        }

        private SeoToolsStoreAuthRequest CreateStoreRequest(Guid requestId) {
            var request = new ApiVerifyRequest {
                ActivationId = SeoTools.Store.StoreManager.Instance.Activation.ActivationId,
                FingerPrint = SeoTools.Utils.FingerPrint.Value(),
                RequestId = requestId,
                UserAgent = SeoToolsFunctions.SeoToolsUserAgent(),
                MachineName = SeoToolsUtils.GetMachineName()
            };
            // The hash is computed after all fields are set, then copied, so the copied fields
            // must match the ones hashed.
            request.UpdateHash();
            return new SeoToolsStoreAuthRequest {
                ActivationId = request.ActivationId,
                FingerPrint = request.FingerPrint,
                RequestId = request.RequestId,
                UserAgent = request.UserAgent,
                MachineName = request.MachineName,
                Hash = request.Hash
            };
        }

        public override void Logout() {
            Revoke();
            _accessToken = null;
            _refreshToken = null;
            _userId = null;
            _expiresAt = null;
            _oauth1_token = null;
            _oauth1_token_secret = null;
            _consumerKey = null;
            _consumerSecret = null;
            SaveEmptyXmlSettings();
        }

        /// <summary>
        /// Async void, so Logout does not wait for the request. The JSON body is built before the
        /// first await, so it captures the access token and user id before Logout clears them.
        /// Revoke must therefore be called before those fields are reset.
        /// </summary>
        private async void Revoke() {
            try {
                var revokeData = JsonConvert.SerializeObject(new OAuthRevokeToken {
                    Token = _accessToken,
                    UserId = _userId
                });
                var httpResponse = await _httpClient.PostAsync(
                    new Uri(_storeUrl + "/api/user/revoke_oauth_max_cache/" + _storeApi),
                    new StringContent(revokeData, Encoding.UTF8, "application/json"));
                await httpResponse.Content.ReadAsStringAsync();
            } catch (Exception e) {
                SeoToolsUtils.LogMessageToFile("Revoking the token failed.", null, e, null, true);
            }
        }

        private async Task RefreshAccessToken() {
            // Refreshes only when an expiry is known, a refresh token exists and the expiry has
            // passed. Otherwise the current access token is used as is.
            if (!_expiresAt.HasValue || string.IsNullOrWhiteSpace(_refreshToken) || _expiresAt > DateTime.UtcNow)
                return;

            try {
                var content = new StringContent("{\"refresh_token\":\"" + _refreshToken + "\"}", Encoding.UTF8,
                    "application/json");
                // Removes the "; charset=utf-8" that StringContent adds, so the header is sent as
                // plain application/json.
                content.Headers.ContentType.CharSet = null;
                var httpResponse = await _httpClient.PostAsync(
                    new Uri(_storeUrl + "/api/user/refresh_oauth/" + _storeApi), content);
                // Any failed status, network error or bad body is logged and turned into
                // CancelledException, which aborts the caller's request. Stored tokens are left
                // unchanged.
                httpResponse.EnsureSuccessStatusCode();
                var body = await httpResponse.Content.ReadAsStringAsync();
                // The refresh response goes through the same path as a completed sign-in, so new
                // tokens are saved under the same ping_startup rule.
                OAuthClientComplete(JsonConvert.DeserializeObject<OAuthClientNotificationCompleteEventArgs>(body));
            } catch (Exception e) {
                SeoToolsUtils.LogMessageToFile("Refreshing the token failed.", null, e, null, true);
                throw new CancelledException();
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the model already holds any of these keys. The OAuth 1 keys are
        /// added only when an OAuth 1 token exists.
        /// </summary>
        public override async Task AppendToModel(Dictionary<string, object> model) {
            await RefreshAccessToken();

            model.Add("activation",
                new SeoTools.Utils.DynamicDictionary(
                    new Dictionary<string, object> {
                        { "access_token", _accessToken }
                    }));
            if (!String.IsNullOrWhiteSpace(_oauth1_token)) {
                model.Add("username", _oauth1_token);
                model.Add("password", _oauth1_token_secret);
                model.Add("consumer_key", _consumerKey);
                model.Add("consumer_secret", _consumerSecret);
            }
        }

        /// <summary>
        /// Clears every credential first so values from an earlier load don't mix with this one.
        /// Each element is base64 text of DPAPI-protected UTF-16, readable only by the same Windows
        /// user with the same entropy. Failures are thrown to Login.
        /// </summary>
        private void LoadXmlSettings() {
            _accessToken = null;
            _refreshToken = null;
            _userId = null;
            _oauth1_token = null;
            _oauth1_token_secret = null;
            _consumerKey = null;
            _consumerSecret = null;
            _expiresAt = null;

            XElement tmpAccessTokenElement = _element.Value.Elements("access_token").FirstOrDefault();

            if (tmpAccessTokenElement != null)
                _accessToken =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(tmpAccessTokenElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement expiresAtElement =
                _element.Value.Elements("oauth_expires_at")
                    .FirstOrDefault();

            // The expiry, refresh token and user id can be saved as empty elements, so empty
            // values are skipped here. Otherwise Convert.FromBase64String would be given an empty
            // string.
            if (expiresAtElement != null && !expiresAtElement.IsEmpty &&
                !string.IsNullOrEmpty(expiresAtElement.Value))
                _expiresAt =
                    DateTime.Parse(
                        Encoding.Unicode.GetString(
                            ProtectedData.Unprotect(
                                Convert.FromBase64String(expiresAtElement.Value),
                                SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser)),
                        CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

            XElement tmpRefreshTokenElement = _element.Value.Elements("refresh_token").FirstOrDefault();

            if (tmpRefreshTokenElement != null && !tmpRefreshTokenElement.IsEmpty &&
                !string.IsNullOrEmpty(tmpRefreshTokenElement.Value))
                _refreshToken =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(tmpRefreshTokenElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement userIdElement = _element.Value.Elements("user_id").FirstOrDefault();

            if (userIdElement != null && !userIdElement.IsEmpty && !string.IsNullOrEmpty(userIdElement.Value))
                _userId =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(userIdElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement oauthTokenElement =
                _element.Value.Elements("oauth_token").FirstOrDefault();

            if (oauthTokenElement != null)
                _oauth1_token =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(oauthTokenElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement oauthTokenSecretElement =
                _element.Value.Elements("oauth_token_secret").FirstOrDefault();

            if (oauthTokenSecretElement != null)
                _oauth1_token_secret =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(oauthTokenSecretElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement oauthKeyElement =
                _element.Value.Elements("oauth_key").FirstOrDefault();

            if (oauthKeyElement != null)
                _consumerKey =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(oauthKeyElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));

            XElement oauthSecretElement =
                _element.Value.Elements("oauth_secret").FirstOrDefault();

            if (oauthSecretElement != null)
                _consumerSecret =
                    Encoding.Unicode.GetString(
                        ProtectedData.Unprotect(Convert.FromBase64String(oauthSecretElement.Value),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser));
        }

        private void SaveXmlSettings() {
            // OAuth 2 tokens take precedence. OAuth 1 credentials are saved only when all four are
            // non-empty. With neither, every stored credential is removed.
            if (!String.IsNullOrEmpty(_accessToken)) {
                ReplaceOrAdd(_element.Value,
                    new XElement("access_token",
                        Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(_accessToken),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                // Null content writes an empty element, which LoadXmlSettings reads as "no
                // expiry".
                ReplaceOrAdd(_element.Value,
                    new XElement("oauth_expires_at",
                        _expiresAt.HasValue
                            ? Convert.ToBase64String(
                                ProtectedData.Protect(
                                    Encoding.Unicode.GetBytes(_expiresAt.Value.ToString("o", CultureInfo.InvariantCulture)),
                                    SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))
                            : null));

                ReplaceOrAdd(_element.Value,
                    new XElement("refresh_token",
                        string.IsNullOrEmpty(_refreshToken)
                            ? ""
                            : Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(_refreshToken),
                                SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                ReplaceOrAdd(_element.Value,
                    new XElement("user_id",
                        string.IsNullOrEmpty(_userId)
                            ? ""
                            : Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(_userId),
                                SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                SeoToolsSettings.Instance.Save();
            } else if (!String.IsNullOrEmpty(_oauth1_token) && !string.IsNullOrEmpty(_oauth1_token_secret) &&
                       !string.IsNullOrEmpty(_consumerKey) && !string.IsNullOrEmpty(_consumerSecret)) {
                ReplaceOrAdd(_element.Value, new XElement("oauth_token",
                    Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(_oauth1_token),
                        SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                ReplaceOrAdd(_element.Value,
                    new XElement("oauth_token_secret",
                        Convert.ToBase64String(ProtectedData.Protect(
                            Encoding.Unicode.GetBytes(_oauth1_token_secret),
                            SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                ReplaceOrAdd(_element.Value,
                    new XElement("oauth_key",
                        Convert.ToBase64String(
                            ProtectedData.Protect(Encoding.Unicode.GetBytes(_consumerKey),
                                SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                ReplaceOrAdd(_element.Value,
                    new XElement("oauth_secret",
                        Convert.ToBase64String(
                            ProtectedData.Protect(Encoding.Unicode.GetBytes(_consumerSecret),
                                SeoToolsSettings.ProtectionEntropy, DataProtectionScope.CurrentUser))));

                SeoToolsSettings.Instance.Save();
            } else {
                SaveEmptyXmlSettings();
            }
        }

        /// <summary>
        /// Removes every credential element, including duplicates, then writes the settings to
        /// disk.
        /// </summary>
        private void SaveEmptyXmlSettings() {
            var tmpElements =
                _element.Value
                    .Elements("access_token");
            tmpElements.Remove();

            var tmpRefreshTokenElement =
                _element.Value
                    .Elements("refresh_token");
            tmpRefreshTokenElement.Remove();

            var userIdElements =
                _element.Value
                    .Elements("user_id");
            userIdElements.Remove();

            var oauthTokenElement =
                _element.Value
                    .Elements("oauth_token");
            oauthTokenElement.Remove();

            var oauthTokenSecretElement =
                _element.Value
                    .Elements("oauth_token_secret");
            oauthTokenSecretElement.Remove();

            var oauthKeyElements =
                _element.Value
                    .Elements("oauth_key");
            oauthKeyElements.Remove();

            var oauthSecretElements =
                _element.Value
                    .Elements("oauth_secret");
            oauthSecretElements.Remove();

            var oauthExpiresAtElements =
                _element.Value
                    .Elements("oauth_expires_at");
            oauthExpiresAtElements.Remove();

            SeoToolsSettings.Instance.Save();
        }

        private XElement XmlSetting() {
            return _suite.GetXmlSetting();
        }

        /// <summary>
        /// One instance per Login attempt, holding that attempt's RequestId and cancellation
        /// source.
        /// </summary>
        private sealed class LoginCoordinator {
            public SeoToolsAuthenticator Authenticator;
            public Guid RequestId;
            public CancellationTokenSource CancellationSource;

            internal async Task ConnectAsync() {
                try {
                    // Subscribes before connecting so notifications sent during Connect are not
                    // missed. These are static events, so each handler filters on this attempt's
                    // RequestId.
                    SignalRClient.OAuthClientNotificationProgressEvent += OnProgress;
                    SignalRClient.OAuthClientNotificationFailedEvent += OnFailed;
                    SignalRClient.OAuthClientNotificationCompleteEvent += OnComplete;
                    SignalRClient.OAuthClientNotificationOAuthOneCompleteEvent += OnOAuthOneComplete;
                    CancellationToken token = CancellationSource.Token;

                    var request = new OAuthClientRequest {
                        AuthenticatorType = Authenticator._storeApi,
                        ClientSeoToolsStoreAuthRequest = Authenticator.CreateStoreRequest(RequestId),
                        OAuthClientState = new OAuthClientState(RequestId)
                    };
                    OAuthStartProcessNotification notification =
                        await SignalRClient.Connect(request, Proxy, CancellationSource);

                    if (notification.OAuthRequestUri != null && notification.SeoToolsStoreIsAuthenticated) {
                        // Cancelling the login removes the handlers from the static events.
                        token.Register(ResetHandlers);
                        // Only http and https addresses reach Process.Start, which would otherwise
                        // open any file or program path it is given.
                        if (IsWebAddress(notification.OAuthRequestUri))
                            Process.Start(notification.OAuthRequestUri);
                    } else {
                        // Builds the failure text from whichever of the two conditions failed.
                        // Both lines appear when both fail.
                        Authenticator._controller.UpdateMessage(string.Concat(
                            notification.SeoToolsStoreIsAuthenticated ? "" : "The activation could not be verified.",
                            notification.OAuthRequestUri == null
                                ? string.Concat(Environment.NewLine, "Could not start the sign-in for ",
                                    Authenticator._suite.Title)
                                : ""));
                        ResetHandlers();
                    }
                } catch (TimeoutException) {
                    Authenticator._controller.UpdateMessage("The connection timed out. Please try again.");
                    ResetHandlers();
                } catch (Exception e) {
                    SeoToolsUtils.LogMessageToFile("Connecting for sign-in failed.", null, e, null, true);
                    Authenticator._controller.UpdateMessage("The connection failed. Please try again.");
                    ResetHandlers();
                }
            }

            private static bool IsWebAddress(string address) {
                Uri uri;
                return Uri.TryCreate(address, UriKind.Absolute, out uri) &&
                       (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp);
            }

            internal void OnProgress(object sender, OAuthClientNotificationProgressEventArgs e) {
                if (e.RequestId == RequestId)
                    Authenticator._controller.UpdateMessage(e.Message);
            }

            internal void OnFailed(object sender, OAuthClientNotificationFailedEventArgs e) {
                if (e.RequestId == RequestId) {
                    Authenticator._controller.UpdateMessage(e.ErrorReason);
                    UpdateSubscriptions(false);
                }
            }

            internal void OnComplete(object sender, OAuthClientNotificationCompleteEventArgs e) {
                if (e.RequestId == RequestId) {
                    Authenticator.OAuthClientComplete(e);
                    UpdateSubscriptions(true);
                }
            }

            internal void OnOAuthOneComplete(object sender, OAuthClientNotificationOAuthOneCompleteEventArgs e) {
                if (e.RequestId == RequestId) {
                    // SaveXmlSettings persists these only if all four are non-empty. Otherwise it
                    // clears the stored credentials.
                    Authenticator._oauth1_token = e.OAuthOneAccessToken;
                    Authenticator._oauth1_token_secret = e.OAuthOneAccessTokenSecret;
                    Authenticator._consumerKey = e.OAuthOneConsumerKey;
                    Authenticator._consumerSecret = e.OAuthOneConsumerSecret;

                    if (Authenticator._pingOnStartup)
                        Authenticator.SaveXmlSettings();
                    UpdateSubscriptions(true);
                }
            }

            /// <summary>
            /// Passing true closes the dialog after a success. After a failure the dialog stays
            /// open showing the error.
            /// </summary>
            internal void UpdateSubscriptions(bool close) {
                if (close)
                    Authenticator._controller.CloseWithoutCancelling();

                SignalRClient.OAuthClientNotificationProgressEvent -= OnProgress;
                SignalRClient.OAuthClientNotificationFailedEvent -= OnFailed;
                SignalRClient.OAuthClientNotificationCompleteEvent -= OnComplete;
                SignalRClient.OAuthClientNotificationOAuthOneCompleteEvent -= OnOAuthOneComplete;
            }

            internal void ResetHandlers() {
                UpdateSubscriptions(false);
            }
        }
    }
}
