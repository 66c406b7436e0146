using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using SeoTools.UI.WPF.Controllers;

namespace SeoTools.Utils {
    public class OAuthMultiAuthenticator {
        private Dictionary<string, string> _tokens;
        public Dictionary<string, string> Tokens { get => _tokens; set => _tokens = value; }
        private string[] _defaultCallbackUris = { Module1.adf<string>(1249551591u), Module1.adf<string>(293394549u), Module1.adf<string>(3632204803u) };

        private UIOAuthController OauthWindow;
        private HttpListener _httpListener;
        private bool _canStart = true;

        private string _redirectUri;

        /// <summary>
        /// For the first step of OAuth, just intialize the _tokens hash with the includes supplied
        /// </summary>
        public OAuthMultiAuthenticator(List<string> twitterOAuthIncludes) {
            // Distinct keeps ToDictionary from throwing on duplicate names. Every value starts
            // empty, so a token never filled in counts as not received.
            Tokens = twitterOAuthIncludes.Distinct().ToDictionary((k) => k, (v) => string.Empty);
        }

        public string RedirectUri { get => _redirectUri; set => _redirectUri = value; }

        /// <summary>
        /// Do an Authentication with the Browser. This entails 1) Opening a browser and loading the desired url and 2) waiting on the response url returned by
        /// in its address  and parsing it for the desired parameters.
        /// </summary>
        public Dictionary<string, string> AuthenticateInBrowser(string url, string title) {
            try {
                var browserUrl = url;
                // Tries each callback address in order and keeps the first one whose listener
                // starts. Earlier failures are dropped and the next address is tried.
                for (int j = 0; j < _defaultCallbackUris.Length; j++) {
                    try {
                        // Create the callback url
                        RedirectUri = Module1.adg<string>(1510355926u) + _defaultCallbackUris[j] + Module1.adf<string>(2657185382u);
                        // Add the callback url to the URL we pass in
                        browserUrl = string.Format(url, WebUtility.UrlEncode(RedirectUri));

                        // Start up a Local HTTP Server to listen to the response from the AD
                        // First just setup all the basic HTTPListener details on the local machine
                        _httpListener = new HttpListener();
                        _httpListener.Prefixes.Add(RedirectUri);
                        _httpListener.Start();

                        break;

                    } catch (Exception ex) {
                        // Only the last address failing is fatal, and the outer catch reports it.
                        if (j == _defaultCallbackUris.Length - 1) {
                            ErrorManager.ReportException(ex);
                            throw new Exception(Module1.adg<string>(1017218636u) + _defaultCallbackUris[0] + Module1.adf<string>(991163848u) + ex.Message + Module1.adc<string>(3648818040u));
                        }
                    }

                }

                // Create the UI
                OauthWindow = new UIOAuthController(title);
                SeoToolsUtils.OpenWebpage(browserUrl);

                // ShowDialog blocks this thread until the window closes, so listening has to run
                // on its own thread.
                new Thread(listenForResponse).Start();
                OauthWindow.ShowDialog();
                // The flag is cleared before the listener closes, so the loop and any late
                // callback stop instead of handling more requests.
                _canStart = false;
                _httpListener.Close();
            } catch (Exception ex) {
                ErrorManager.ReportException(ex);
                SeoToolsUtils.Error(Module1.ade<string>(1052597784u), null, ex, null, true);
            }

            // Error, incomplete, cancelled or failed sign-ins leave every value empty, and all of
            // them end here.
            if (!Tokens.Any(a => a.Value.IsNotNullOrEmpty())) {
                throw new UI.CancelledException();
            }
            return Tokens;
        }


        // Process the callback of the HTTPListener Response that comes back from the AD
        protected void HttpListenerCallback(IAsyncResult result) {
            // Ignores requests that complete after the dialog has closed.
            if (!_canStart) {
                return;
            }
            HttpListener listener = (HttpListener)result.AsyncState;
            var context = listener.EndGetContext(result);
            var request = context.Request;

            var baseUri = Module1.adc<string>(1981484319u) + SeoToolsConfig.URL_LOGO + Module1.adc<string>(2125072271u);

            // Requests for any other path get no reply, and the loop keeps waiting.
            if (request.Url.LocalPath != Module1.adg<string>(2517012121u)) {
                return;
            }

            // look at queryparams
            var tokens = UriUtils.GetQueryOrFragmentParams(request.Url, Tokens.Keys.ToArray());

            // did the service report an error?
            if (!string.IsNullOrEmpty(UriUtils.GetQueryParam(request.Url, Module1.adf<string>(1735369505u)))) {
                SendResponse(Module1.adc<string>(1899924142u), context);
                // The window belongs to the UI thread, so it is closed through its dispatcher.
                OauthWindow.GetWindow().Dispatcher.BeginInvoke(new Action(() => {
                    OauthWindow.Close();
                }));
                return;
            }

            // Every requested key must be present; a partial set is not stored.
            if (tokens.Count != Tokens.Count) {
                var incompleteResponse = string.Format(baseUri, Module1.ade<string>(684616753u));
                SendResponse(incompleteResponse, context);
                OauthWindow.GetWindow().Dispatcher.BeginInvoke(new Action(() => {
                    OauthWindow.Close();
                }));
                return;
            }

            var response = string.Format(baseUri, Module1.adf<string>(2479575162u));
            // store response
            Tokens = UriUtils.GetQueryOrFragmentParams(request.Url, Tokens.Keys.ToArray());
            // send response
            SendResponse(response, context);
            OauthWindow.GetWindow().Dispatcher.BeginInvoke(new Action(() => {
                OauthWindow.Close();
            }));
        }

        /// <summary>
        /// Send a response to the browser via HTTP
        /// </summary>
        private void SendResponse(string message, HttpListenerContext context) {
            var response = context.Response;
            var buffer = Encoding.UTF8.GetBytes(message);
            // The length must be set before the first write sends the headers.
            response.ContentLength64 = buffer.Length;
            var output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
            response.Close();
        }

        private void listenForResponse() {
            while (_canStart) {
                // Waiting on each request keeps only one BeginGetContext pending at a time.
                _httpListener.BeginGetContext(HttpListenerCallback, _httpListener).AsyncWaitHandle.WaitOne();
            }
        }
    }
}
