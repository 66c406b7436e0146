/*
 * Signs a user into an outside service through a hosted OAuth relay, keeps the resulting OAuth 2
 * or OAuth 1 credentials, and hands them to request templates. Login first tries the encrypted
 * tokens stored in the settings; if there are none, it checks the store activation, opens the
 * relay connection without awaiting it and shows a progress dialog, while static relay events
 * filtered by a per-attempt request id deliver progress, failure or tokens. AppendToModel
 * refreshes an expired OAuth 2 token over HTTP before exposing it, and Logout starts a revoke
 * request and then clears memory and settings. All persistence goes through one lazily fetched
 * settings element, with every value encrypted for the current Windows user.
 */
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
using SeoTools.Store;
using SeoTools.Store.API;
using SeoTools.UI;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using static BrabeRio.SignalRClient;
using SeoToolsOAuthCommon;
using SeoToolsUI.ViewModels;

namespace SeoTools.Connectors.Authenticators
{
    /// <summary>
    /// One instance per configured connector; the fields below hold the in-memory session, and
    /// Load/Save/RemoveToken mirror them to settings elements whose fixed names must stay identical
    /// across all three methods.
    /// </summary>
    public class SeoToolsAuthenticator : AbstractAuthenticator
    {
        private readonly Suite _suite;
        private string _authenticatorType;
        private string _token;
        private string _refreshToken;
        private string _userId;
        /// <summary>
        /// Absolute UTC expiry of the OAuth 2 access token; null means no expiry is known, and
        /// CheckForExpiredTokenAndRefresh then never refreshes.
        /// </summary>
        private DateTime? _expiresAtUtc;
        private string _oAuthOneToken;
        private string _oAuthOneTokenSecret;
        private string _oAuthOneConsumerKey;
        private string _oAuthOneConsumerSecret;
        private bool _stayAuthenticated;
        private readonly Lazy<XElement> _xSettingsRoot;
        /// <summary>
        /// Set once a stored-token load succeeds, so later Login calls skip the settings and go
        /// straight to the interactive flow when no token is held.
        /// </summary>
        private bool _tokenLoaded;
        private UIOAuthController _wndController;
        /// <summary>
        /// Proxy and HttpClient are shared by every instance and built once, on first use of the
        /// class, so proxy settings changed afterwards do not reach them.
        /// </summary>
        private static readonly WebProxy Proxy;
        private static readonly HttpClient Client;
        /// <summary>
        /// Relay base URL with a trailing slash; the refresh and revoke paths are appended to it
        /// directly.
        /// </summary>
        private readonly string _serverUrl;

        static SeoToolsAuthenticator()
        {
            var storeSeoToolsUi = SeoToolsSettings.Instance.StoreProxy;

            WebProxy webProxy;
            // Any proxy mode other than the enum's default value uses the configured server with
            // its credentials; the default mode falls back to a proxy that sends the user's
            // default credentials.
            if (storeSeoToolsUi.Mode != default(UIProxyModel.ProxyMode))
            {
                webProxy = new WebProxy(storeSeoToolsUi.Server)
                {
                    Credentials = new NetworkCredential(storeSeoToolsUi.Username, storeSeoToolsUi.Password)
                };
            }
            else
            {
                webProxy = new WebProxy() { UseDefaultCredentials = true };
            }

            Proxy = webProxy;
            // The same proxy object is also passed to the relay connection in Login, so HTTP calls
            // and the relay use one route.
            Client = new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = Proxy });
            Client.DefaultRequestHeaders.Clear();
        }

        /// <summary>
        /// The settings element is wrapped in Lazy so it is fetched on first use, then reused by
        /// every load, save and remove.
        /// </summary>
        public SeoToolsAuthenticator(XElement xElement, Suite suite)
        {
            _suite = suite;
            LoadConfig(xElement);
            _xSettingsRoot = new Lazy<XElement>(() =>
            {
                return _suite.GetXmlSetting();
            });           

            _serverUrl = $"https://oauth.relay.example/";
        }

        private void LoadConfig(XElement xElement)
        {
            // Key is the authenticator type: it is sent to the relay and forms the last path
            // segment of the refresh and revoke URLs.
            _authenticatorType = xElement.AttributeValueOrThrow<string>("Key", false);
            // StayAuthenticated decides whether tokens are read from and written to the settings;
            // when false, credentials live only in memory for this instance.
            _stayAuthenticated = xElement.AttributeValueOrDefault<bool>("StayAuthenticated", true, null);
        }

        /// <summary>
        /// Either an OAuth 2 access token or an OAuth 1 token counts; expiry is not consulted, so
        /// an expired OAuth 2 token still reports true until AppendToModel refreshes it.
        /// </summary>
        public override bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(_token) || !string.IsNullOrWhiteSpace(_oAuthOneToken);
        }

        /// <summary>
        /// Always returns an already completed task; the sign-in result arrives through the relay
        /// event handlers, which set the fields and save them.
        /// </summary>
        public override Task Login(CancellationTokenSource cancellationTokenSource)
        {
            // Stored tokens are tried only once per instance and only when persistence is on.
            if (!_tokenLoaded && _stayAuthenticated)
            {
                try
                {
                    // Any decode or decrypt failure here, such as settings written by another
                    // Windows user, lands in the catch, which wipes the stored elements so the
                    // next attempt starts clean.
                    LoadToken();
                    _tokenLoaded = true;
                    // If nothing usable was stored, control falls through to the interactive flow
                    // with _tokenLoaded already true.
                    if (IsAuthenticated())
                    {
                        return Task.CompletedTask;
                    }
                }
                catch (Exception)
                {
                    _token = null;
                    RemoveToken();
                    _tokenLoaded = false;
                }
            }

            // A fresh id per attempt; the relay echoes it in every notification, and the handlers
            // below use it to ignore events meant for other authenticators sharing the static
            // events.
            var oAuthRequestId = Guid.NewGuid();

            if (StoreManager.Instance.Activation == null)
            {
                MessageBox.Show("Please Login to SeoTools to use OAuth connectors", "SeoTools Store");
                return Task.CompletedTask;
            }

            // An activation expired by local time is removed, so the next Login stops at the
            // null-activation message instead.
            if (StoreManager.Instance.Activation.Expires < DateTime.Now)
            {
                MessageBox.Show($"Your SeoTools Pro activation expired {StoreManager.Instance.Activation.Expires:yyyy-MM-dd}." + Environment.NewLine + Environment.NewLine + "Please purchase a new activation or re-register to use an already purchased activation." ,"SeoTools Store");
                StoreManager.Instance.RemoveActivation();
                return Task.CompletedTask;
            }

            // Created before the local function so the handlers and the catch can update the same
            // dialog.
            _wndController = new UIOAuthController(_suite.Title, cancellationTokenSource);
#pragma warning disable 4014

            async Task ConnectAndAuthenticate()
            {
                try
                {
                    OAuthStartProcessNotification oAuthStartProcess = await BrabeRio.SignalRClient.Connect(
                        new OAuthClientRequest
                        {
                            AuthenticatorType = _authenticatorType,
                            ClientSeoToolsStoreAuthRequest = GenerateApiVerifyRequest(oAuthRequestId),
                            OAuthClientState = new OAuthClientState(oAuthRequestId)
                        }, Proxy, cancellationTokenSource);

                    // Handlers are attached only when the relay both produced a sign-in URI and
                    // accepted the store credentials; otherwise the dialog just explains which
                    // part failed.
                    if (oAuthStartProcess.OAuthRequestUri != null && oAuthStartProcess.SeoToolsStoreIsAuthenticated)
                    {
                        // Detaches all four handlers so a finished or cancelled attempt stops
                        // reacting to later relay events; closePopup false leaves the dialog open
                        // with its last message.
                        void CloseWindow(bool closePopup = true)
                        {
                            if (closePopup) _wndController.CloseWithoutCancelling();
                            BrabeRio.SignalRClient.OAuthClientNotificationProgressEvent -=
                                OAuthClientNotificationProgressEvent;
                            BrabeRio.SignalRClient.OAuthClientNotificationFailedEvent -=
                                OAuthClientNotificationFailedEvent;
                            BrabeRio.SignalRClient.OAuthClientNotificationCompleteEvent -=
                                OAuthClientNotificationCompleteEvent;
                            BrabeRio.SignalRClient.OAuthClientNotificationOAuthOneCompleteEvent -=
                                OAuthClientNotificationOAuthOneCompleteEvent;
                        }

                        void OAuthClientNotificationProgressEvent(object sender,
                            OAuthClientNotificationProgressEventArgs progressNotification)
                        {
                            if (progressNotification.RequestId == oAuthRequestId)
                            {
                                _wndController.UpdateMessage(progressNotification.Message);
                            }
                        }

                        // On failure the error reason is shown and the handlers are detached, but
                        // the dialog stays open so the user can read it.
                        void OAuthClientNotificationFailedEvent(object sender,
                            OAuthClientNotificationFailedEventArgs failedNotification)
                        {
                            if (failedNotification.RequestId == oAuthRequestId)
                            {

                                _wndController.UpdateMessage(failedNotification.ErrorReason);
                                CloseWindow(false);
                            }
                        }

                        void OAuthClientNotificationCompleteEvent(object sender,
                            OAuthClientNotificationCompleteEventArgs completeNotification)
                        {
                            if (completeNotification.RequestId == oAuthRequestId)
                            {
                                // Stores the tokens (and saves them when persistence is on) before
                                // the dialog closes, so the caller sees them once the dialog
                                // returns.
                                HandleTokenResponse(completeNotification);
                                CloseWindow();
                            }
                        }

                        // OAuth 1 services deliver four values instead of an access token;
                        // SaveToken keeps them only if all four are non-empty.
                        void OAuthClientNotificationOAuthOneCompleteEvent(object sender,
                            OAuthClientNotificationOAuthOneCompleteEventArgs completeNotification)
                        {
                            if (completeNotification.RequestId == oAuthRequestId)
                            {
                                _oAuthOneToken = completeNotification.OAuthOneAccessToken;
                                _oAuthOneTokenSecret = completeNotification.OAuthOneAccessTokenSecret;
                                _oAuthOneConsumerKey = completeNotification.OAuthOneConsumerKey;
                                _oAuthOneConsumerSecret = completeNotification.OAuthOneConsumerSecret;
                                if (_stayAuthenticated)
                                {
                                    SaveToken();
                                }

                                CloseWindow();
                            }
                        }

                        // Handlers are subscribed before the browser opens, so a notification
                        // cannot arrive before anyone is listening.
                        BrabeRio.SignalRClient.OAuthClientNotificationProgressEvent +=
                            OAuthClientNotificationProgressEvent;
                        BrabeRio.SignalRClient.OAuthClientNotificationFailedEvent +=
                            OAuthClientNotificationFailedEvent;
                        BrabeRio.SignalRClient.OAuthClientNotificationCompleteEvent +=
                            OAuthClientNotificationCompleteEvent;
                        BrabeRio.SignalRClient.OAuthClientNotificationOAuthOneCompleteEvent +=
                            OAuthClientNotificationOAuthOneCompleteEvent;
                        // Cancelling from the dialog detaches the handlers without closing the
                        // dialog again.
                        cancellationTokenSource.Token.Register(() => CloseWindow(false));
                        // Opens the sign-in URI in the user's default browser; the relay then
                        // reports back through the events above.
                        Process.Start(oAuthStartProcess.OAuthRequestUri);
                    }
                    else
                    {
                        // Builds the message from whichever checks failed; for example, an
                        // authenticated store with a null URI gives only a newline followed by the
                        // failed-URI text.
                        _wndController.UpdateMessage(
                            (oAuthStartProcess.SeoToolsStoreIsAuthenticated
                                ? ""
                                : "Please Login to SeoTools to use OAuth connectors. ") +
                            (oAuthStartProcess.OAuthRequestUri == null
                                ? $"{Environment.NewLine}Failed to generate OAuthRequestUri for {_suite.Title}"
                                : ""));
                    }
                }
                catch (TimeoutException)
                {
                    // Timeouts get their own message; other exceptions are logged and reported below.
                    _wndController.UpdateMessage("Timeout connecting to SeoTools OAuth Server, please retry.");
                }
                catch (Exception e)
                {
                    SeoToolsUtils.Error("ConnectAndAuthenticate", null, e, null, true);
                    _wndController.UpdateMessage("Failed connecting to SeoTools OAuth Server, please retry.");
                }
            }

            ConnectAndAuthenticate();
            // Called right after the connect task starts, so the dialog is shown while the relay
            // connection is still in progress.
            _wndController.ShowDialog();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shared by the interactive completion event and the refresh response, so both paths
        /// update the fields and the settings the same way.
        /// </summary>
        private void HandleTokenResponse(OAuthClientNotificationCompleteEventArgs completeNotification)
        {
            _token = completeNotification.AccessToken;
            // A blank refresh token or user id keeps the old value; for example, a refresh reply
            // without a new refresh token leaves the previous one usable for the next refresh.
            _refreshToken = string.IsNullOrWhiteSpace(completeNotification.RefreshToken)
                ? _refreshToken
                : completeNotification.RefreshToken;
            _userId = string.IsNullOrWhiteSpace(completeNotification.UserId) ? _userId : completeNotification.UserId;
            // Unlike the two fields above, a blank expiry clears the old one, which turns off
            // refreshing until a later response supplies an expiry; RoundtripKind keeps the UTC
            // kind of an ISO string ending in Z.
            _expiresAtUtc = string.IsNullOrWhiteSpace(completeNotification.ExpiresAtUtc)
                ? (DateTime?) null
                : 
                DateTime.Parse(completeNotification.ExpiresAtUtc, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (_stayAuthenticated)
            {
                SaveToken();
            }
        }

        /// <summary>
        /// UpdateHash must run after every field is set, and the fields are then copied unchanged,
        /// so the hash sent to the relay still covers exactly the values sent with it.
        /// </summary>
        private SeoToolsStoreAuthRequest GenerateApiVerifyRequest(Guid requestId)
        {
            var apiVerifyRequest = new ApiVerifyRequest()
            {
                ActivationId = StoreManager.Instance.Activation.ActivationId,
                FingerPrint = FingerPrint.Value(),
                RequestId = requestId,
                UserAgent = SeoToolsFunctions.SeoToolsUserAgent(),
                MachineName = SeoToolsUtils.GetMachineName()
            };
            apiVerifyRequest.UpdateHash();

            return new SeoToolsStoreAuthRequest
            {
                ActivationId = apiVerifyRequest.ActivationId,
                FingerPrint = apiVerifyRequest.FingerPrint,
                RequestId = apiVerifyRequest.RequestId,
                UserAgent = apiVerifyRequest.UserAgent,
                MachineName = apiVerifyRequest.MachineName,
                Hash = apiVerifyRequest.Hash,
            };
        }

        /// <summary>
        /// RevokeToken is started without waiting; its request body is serialized before its first
        /// await, so it captures _token and _userId before the lines below clear them.
        /// </summary>
        public override void Logout()
        {
            RevokeToken();

            _token = null;
            _refreshToken = null;
            _userId = null;
            _expiresAtUtc = null;
            _oAuthOneToken = null;
            _oAuthOneTokenSecret = null;
            _oAuthOneConsumerKey = null;
            _oAuthOneConsumerSecret = null;
            // Removes every stored element, OAuth 1 as well as OAuth 2, and saves the settings.
            RemoveToken();
        }

        /// <summary>
        /// Posts the access token and user id as JSON to the relay's revoke endpoint for this
        /// authenticator type; failures are logged and not rethrown, since nothing awaits this call.
        /// </summary>
        private async void RevokeToken()
        {
            try
            {
                var httpContent = new StringContent(JsonConvert.SerializeObject(new OAuthRevokeToken { Token = _token, UserId = _userId }), Encoding.UTF8,
                    "application/json");

                HttpResponseMessage response =
                    await Client.PostAsync(new Uri(_serverUrl + "api/token/revoke/" + _authenticatorType), httpContent);

                var value = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                SeoToolsUtils.Error("RevokeToken", null, e, null, true);
            }
        }

        /// <summary>
        /// Refreshes only when an expiry is known, a refresh token exists and the expiry has
        /// passed; for example, an expiry of 10:00 UTC with a current time of 09:59 returns early,
        /// while 10:05 triggers a refresh.
        /// </summary>
        private async Task CheckForExpiredTokenAndRefresh()
        {
            if (!_expiresAtUtc.HasValue)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(_refreshToken))
            {
                return;
            }

            if (_expiresAtUtc > DateTime.UtcNow)
            {
                return;
            }

            try
            {
                // The body is the refresh token written as a JSON string literal: token abc is
                // sent as "abc" with its quotes.
                var httpContent = new StringContent("\"" + _refreshToken + "\"", Encoding.UTF8, "application/json");
                // Drops the charset parameter that StringContent adds, so the Content-Type header
                // reads just application/json.
                httpContent.Headers.ContentType.CharSet = null;

                HttpResponseMessage response = await Client.PostAsync(
                    new Uri(_serverUrl + "api/token/refresh/" + _authenticatorType), httpContent);
                // A non-success status throws and reaches the catch, so an error body is never
                // parsed as tokens.
                response.EnsureSuccessStatusCode();
                var result = await response.Content.ReadAsStringAsync();

                // The reply uses the same shape as the completion notification, so
                // HandleTokenResponse updates the fields and settings as an interactive sign-in
                // would.
                HandleTokenResponse(
                    JsonConvert.DeserializeObject<OAuthClientNotificationCompleteEventArgs>(result));

            }
            catch (Exception e)
            {
                SeoToolsUtils.Error("CheckForExpiredTokenAndRefresh", null, e, null, true);
                // Errors are logged and turned into CancelledException, which propagates out of
                // AppendToModel and stops the request that needed the token.
                throw new CancelledException();
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a key that is already present, so the model must not already
        /// contain these keys.
        /// </summary>
        public override async Task AppendToModel(Dictionary<string, object> model)
        {
            // Awaited first so the template receives a refreshed token rather than an expired one.
            await CheckForExpiredTokenAndRefresh();
            // Always added, even for OAuth 1 services, where Token is null.
            model.Add("Authenticator", 
                new DynamicDictionary(new Dictionary<string, object>
                {
                    {"Token", _token}
                }));
            // The four OAuth 1 values are added only when an OAuth 1 token is held.
            if (!string.IsNullOrWhiteSpace(_oAuthOneToken))
            {
                model.Add("OAuthToken", _oAuthOneToken);
                model.Add("OAuthTokenSecret", _oAuthOneTokenSecret);
                model.Add("OAuthConsumerKey", _oAuthOneConsumerKey);
                model.Add("OAuthConsumerSecret", _oAuthOneConsumerSecret);
            }
        }

        /// <summary>
        /// Clears every field first, so values left from an earlier session never mix with what the
        /// settings hold now.
        /// </summary>
        private void LoadToken()
        {
            _token = null;
            _refreshToken = null;
            _userId = null;
            _expiresAtUtc = null;
            _oAuthOneToken = null;
            _oAuthOneTokenSecret = null;
            _oAuthOneConsumerKey = null;
            _oAuthOneConsumerSecret = null;
            var xToken = _xSettingsRoot.Value.Elements().FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_token");
            if (xToken != null)
            {
                // Each value was stored as Base64 of DPAPI-protected UTF-16 bytes with the shared
                // entropy, so decoding reverses SaveToken step by step: Base64, then Unprotect,
                // then Encoding.Unicode.
                _token = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xToken.Value),
                    SeoToolsSettings.ProtectEntropy,
                    DataProtectionScope.CurrentUser));
            }
            var xTokenExpires = _xSettingsRoot.Value.Elements().FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_expiresAtUtc");
            // SaveToken writes an empty element when there is no expiry; the IsEmpty and length
            // checks turn that back into null instead of parsing an empty string.
            if (xTokenExpires != null && !xTokenExpires.IsEmpty && xTokenExpires.Value?.Length > 0)
            {
#pragma warning disable 618
                // The stored text is the round-trip "O" format, and RoundtripKind restores its UTC
                // kind, so the comparison with DateTime.UtcNow stays correct.
                _expiresAtUtc = DateTime.Parse(Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xTokenExpires.Value),
                    SeoToolsSettings.ProtectEntropy, 
                    DataProtectionScope.CurrentUser)), CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind);
#pragma warning restore 618
            }
            var xRefreshToken = _xSettingsRoot.Value.Elements().FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_refreshToken");
            // The refresh token and user id are stored as "" when absent, giving an element with
            // empty content that the length check skips.
            if (xRefreshToken != null && !xRefreshToken.IsEmpty && xRefreshToken.Value?.Length > 0)
            {

                _refreshToken = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xRefreshToken.Value),
                    SeoToolsSettings.ProtectEntropy, 
                    DataProtectionScope.CurrentUser));
            }
            var xUserId = _xSettingsRoot.Value.Elements().FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_userId");
            if (xUserId != null && !xUserId.IsEmpty && xUserId.Value?.Length > 0)
            {

                _userId = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xUserId.Value),
                    SeoToolsSettings.ProtectEntropy, 
                    DataProtectionScope.CurrentUser));
            }

            // The OAuth 1 values are checked only for presence; SaveToken writes them only as a
            // complete set of four non-empty values.
            var xOAuthToken = _xSettingsRoot.Value.Elements()
                .FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_oAuthOneToken");
            if (xOAuthToken != null)
            {
                _oAuthOneToken = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xOAuthToken.Value),
                    SeoToolsSettings.ProtectEntropy,
                    DataProtectionScope.CurrentUser));
            }

            var xOAuthTokenSecret = _xSettingsRoot.Value.Elements()
                .FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_oAuthOneTokenSecret");
            if (xOAuthTokenSecret != null)
            {
                _oAuthOneTokenSecret = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xOAuthTokenSecret.Value),
                    SeoToolsSettings.ProtectEntropy,
                    DataProtectionScope.CurrentUser));
            }

            var xOAuthConsumerKey = _xSettingsRoot.Value.Elements()
                .FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_oAuthOneConsumerKey");
            if (xOAuthConsumerKey != null)
            {
                _oAuthOneConsumerKey = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xOAuthConsumerKey.Value),
                    SeoToolsSettings.ProtectEntropy,
                    DataProtectionScope.CurrentUser));
            }

            var xOAuthConsumerSecret = _xSettingsRoot.Value.Elements()
                .FirstOrDefault(e => e.Name == "SeoToolsAuthenticator_oAuthOneConsumerSecret");
            if (xOAuthConsumerSecret != null)
            {
                _oAuthOneConsumerSecret = Encoding.Unicode.GetString(ProtectedData.Unprotect(
                    Convert.FromBase64String(xOAuthConsumerSecret.Value),
                    SeoToolsSettings.ProtectEntropy,
                    DataProtectionScope.CurrentUser));
            }
        }

        /// <summary>
        /// OAuth 2 takes precedence: when an access token is held, only the OAuth 2 elements are
        /// written; the OAuth 1 set is written only without one, and with neither, all stored
        /// credentials are removed.
        /// </summary>
        private void SaveToken()
        {
            if (!string.IsNullOrEmpty(_token))
            {
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_token",
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_token), 
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                // A null expiry produces an element with no content, which LoadToken reads back as
                // no expiry.
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_expiresAtUtc",
                    !_expiresAtUtc.HasValue ? null as string :
                        Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_expiresAtUtc.Value.ToString("O", CultureInfo.InvariantCulture)),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                // An empty refresh token is stored as an empty string rather than left out, so an
                // older encrypted refresh token under the same name does not remain.
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_refreshToken", 
                    string.IsNullOrEmpty(_refreshToken) ? "" :
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_refreshToken), 
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_userId",
                    string.IsNullOrEmpty(_userId) ? "" :
                        Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_userId),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                
                // Saved once after all four elements are written, so a save never holds a new
                // token alongside an old expiry.
                SeoToolsSettings.Instance.Save();
            }
            else if (!string.IsNullOrEmpty(_oAuthOneToken) && !string.IsNullOrEmpty(_oAuthOneTokenSecret)
                && !string.IsNullOrEmpty(_oAuthOneConsumerKey) && !string.IsNullOrEmpty(_oAuthOneConsumerSecret))
            {
                // Reached only when all four OAuth 1 values are non-empty; a partial set falls
                // through to RemoveToken.
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_oAuthOneToken",
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_oAuthOneToken),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_oAuthOneTokenSecret",
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_oAuthOneTokenSecret),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_oAuthOneConsumerKey",
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_oAuthOneConsumerKey),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));
                _xSettingsRoot.Value.ReplaceOrAdd(new XElement("SeoToolsAuthenticator_oAuthOneConsumerSecret",
                    Convert.ToBase64String(ProtectedData.Protect(
                        Encoding.Unicode.GetBytes(_oAuthOneConsumerSecret),
                        SeoToolsSettings.ProtectEntropy,
                        DataProtectionScope.CurrentUser))));

                SeoToolsSettings.Instance.Save();
            }
            else
            {
                // Without a complete set of credentials, clearing the store keeps a later
                // LoadToken from restoring stale values.
                RemoveToken();
            }
        }

        /// <summary>
        /// Removes every stored credential element under the names used by SaveToken and LoadToken,
        /// and saves even when none existed.
        /// </summary>
        private void RemoveToken()
        {
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_token").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_refreshToken").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_expiresAtUtc").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_userId").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_oAuthOneToken").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_oAuthOneTokenSecret").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_oAuthOneConsumerKey").Remove();
            _xSettingsRoot.Value.Elements().Where(e => e.Name == "SeoToolsAuthenticator_oAuthOneConsumerSecret").Remove();
            SeoToolsSettings.Instance.Save();
        }
    }

}
