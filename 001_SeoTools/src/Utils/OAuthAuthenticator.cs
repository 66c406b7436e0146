/*
 * Runs a browser-based OAuth sign-in and captures the returned token through a local HTTP
 * listener. AuthenticateInBrowser binds the listener to the first free port from a fixed list,
 * opens the provider URL with that localhost address as the redirect, starts a thread that accepts
 * requests one at a time, and shows a dialog. HttpListenerCallback handles each request. Once it
 * stores Token, it closes the dialog through the window's dispatcher, which lets
 * AuthenticateInBrowser stop the loop, close the listener and return the token. An empty token at
 * that point ends in CancelledException.
 */
using SeoTools.UI;
using SeoTools.UI.WPF.Controllers;
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace SeoTools.Utils
{
    public class OAuthAuthenticator
    {
        public string Token { get; set; }
        private string TokenName { get; set; }

        public string RedirectUri { get; set; }

        /// <summary>
        /// When equal to "Majestic", the token arrives as a path segment instead of a query or
        /// fragment value.
        /// </summary>
        private string CustomAuthFlow;

        /// <summary>
        /// Tried in this order; the first port the listener can start on becomes the redirect
        /// address.
        /// </summary>
        private string[] Ports = new string[] { "2108", "1013", "2803" };

        private UIOAuthController _wndController;

        private HttpListener _listener;

        /// <summary>
        /// Cleared once the dialog returns, which ends the listener thread's loop and makes the
        /// callback ignore late requests.
        /// </summary>
        private bool _running = true;

        public OAuthAuthenticator(string tokenName, string customAuthFlow = null)
        {
            TokenName = tokenName;
            CustomAuthFlow = customAuthFlow;
        }

        public string AuthenticateInBrowser(string url, string title)
        {
            try
            {
                IAsyncResult result = null;
                var urlTemplate = url;
                // Each failed bind is swallowed until the last port also fails. For example, if
                // 2108 is taken the loop goes on to 1013, and if all three fail the exception is
                // reported and rethrown.
                for (int i = 0, l = Ports.Length; i < l; i++)
                {
                    try
                    {
                        RedirectUri = "http://localhost:" + Ports[i] + "/";
                        // urlTemplate must hold a {0} placeholder that receives the URL-encoded
                        // redirect address.
                        url = CustomAuthFlow == "Majestic"
                            ? string.Format(urlTemplate, WebUtility.UrlEncode(RedirectUri + "/{{AccessToken}}/"))
                            : string.Format(urlTemplate, WebUtility.UrlEncode(RedirectUri));

                        _listener = new HttpListener();
                        _listener.Prefixes.Add(RedirectUri);
                        _listener.Start();
                        break;
                    }
                    catch (Exception e)
                    {
                        if (i == l - 1)
                        {
                            ErrorManager.ReportException(e);
                            throw new Exception("OAuthAuthenticator: Failed to open port " + Ports[0] + " for OAuth token: " + e.Message + ".");
                        }
                    }
                }

                _wndController = new UIOAuthController(title);

                SeoToolsUtils.OpenWebpage(url);

                var listenerThread = new Thread(() =>
                {
                    while (_running)
                    {
                        try
                        {
                            result = _listener.BeginGetContext(HttpListenerCallback, _listener);
                        }
                        catch
                        {
                            //swallow exception
                        }
                        // Waiting on the pending BeginGetContext before issuing another keeps
                        // exactly one accept outstanding, so requests are handled one after
                        // another.
                        result.AsyncWaitHandle.WaitOne();
                    }
                });

                listenerThread.Start();

                _wndController.ShowDialog();
                _running = false;
                _listener.Close();
            }
            catch (Exception e)
            {
                ErrorManager.ReportException(e);
                SeoToolsUtils.Error("Failed", ex: e);
            }

            // Any failure caught above, or a dialog closed without a token, ends here as
            // CancelledException rather than returning an empty string.
            if (string.IsNullOrEmpty(Token))
            {
                throw new CancelledException();
            }

            return Token;
        }

        protected void HttpListenerCallback(IAsyncResult result)
        {
            // After the dialog has returned the listener may already be closed, so the callback
            // stops before calling EndGetContext.
            if (!_running)
            {
                return;
            }

            var httpListener = (HttpListener)result.AsyncState;
            var context = httpListener.EndGetContext(result);

            var request = context.Request;

            // For the Majestic flow, any non-root path ending in a slash is taken as the token
            // with all slashes removed, so "/abc123/" yields "abc123".
            if (CustomAuthFlow == "Majestic" && request.Url.LocalPath.EndsWith("/") && !string.IsNullOrEmpty(request.Url.LocalPath.Replace("/", string.Empty)))
            {
                var templatedResponse = @"<div style='font-family:segoe ui,tahoma,verdana'><img src='" + SeoToolsConfig.URL_LOGO + "'/><br/>{0}</div>";
                var responseString = string.Format(templatedResponse, "Authentication complete. You may close this window and return to Excel.");
                _HttpListenerReturnResult(responseString, context);
                Token = request.Url.LocalPath.Replace("/", string.Empty);
                _wndController.GetWindow().Dispatcher.BeginInvoke(new Action(() => { _wndController.Close(); }));
                return;
            }

            // Other paths, such as a browser's icon request, are ignored here.
            if (request.Url.LocalPath != "/")
            {
                return;
            }

            var error = UriUtils.GetQueryParam(request.Url, "error");
            if (!string.IsNullOrEmpty(error))
            {
                _HttpListenerReturnResult("<html><body>Authentication was denied by user. You may close this window and return to Excel.</body></html>", context);
                _wndController.GetWindow().Dispatcher.BeginInvoke(new Action(() => { _wndController.Close(); }));
                return;

            }


            // This branch serves the second request sent by the script page below, which always
            // uses the query name "token" whatever TokenName is.
            var code = UriUtils.GetQueryParam(request.Url, "token");
            if (!string.IsNullOrEmpty(code))
            {
                _HttpListenerReturnResult("<html><body>OK</body></html>", context);
                Token = HttpUtility.UrlDecode(UriUtils.GetQueryParam(request.Url, "token"));
                _wndController.GetWindow().Dispatcher.BeginInvoke(new Action(() => { _wndController.Close(); }));
                return;
            }

            // This is the first visit to the root. Browsers do not send the URL fragment to the
            // server, so the page returned here reads TokenName from location.hash, falling back
            // to the query string. It then sends the value back as /?token=..., where the branch
            // above stores it.
            var templatedResponse1 = @"<div style='font-family:segoe ui,tahoma,verdana'><img src='" + SeoToolsConfig.URL_LOGO + "'/><br/>{0}</div>";
            var responseStringSucc = string.Format(templatedResponse1, "Authentication complete. You may close this window and return to Excel.");
            var responseStringFail = string.Format(templatedResponse1, "Authentication failed. Please return to Excel and try again.");
            var responseString1 = $@"
                    <html>
                    <body>
                    <script language=""javascript"">
                        var params = {{}}, queryString = location.hash.substring(1), regex = /([^&=]+)=([^&]*)/g, m;
                        while (m = regex.exec(queryString)) {{ params[decodeURIComponent(m[1])] = decodeURIComponent(m[2]); }}
                        if (params['{TokenName}'] === undefined){{
                        var captured = /{TokenName}=([^&]+)/.exec(location.search);
                            if (captured){{
                                params['{TokenName}'] = captured[1];
                            }}
                        }}                        
                        var req = new XMLHttpRequest();
                        var tokenurl = 'http://' + window.location.host + '/?token=' + encodeURIComponent(params['{TokenName}']);
                        req.open('GET', tokenurl , true);
                        req.onreadystatechange = function (e) {{
                            if (req.readyState == 4) {{
                                if(req.status == 200) {{
                                    document.write(""{responseStringSucc}"");
                                }}
                                else {{
                                    document.write(""{responseStringFail}"");
                                }}
                            }}
                        }}
                        req.send(null);
                    </script>
                    </body>
                    </html>
                ";

            _HttpListenerReturnResult(responseString1, context);
            return;
        }

        /// <summary>
        /// Writes the whole string as UTF-8 with a matching Content-Length, then closes the stream
        /// and response so the browser receives it.
        /// </summary>
        private void _HttpListenerReturnResult(string responseString, HttpListenerContext context)
        {
            var response = context.Response;
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);
            response.ContentLength64 = buffer.Length;
            var output = response.OutputStream;
            output.Write(buffer, 0, buffer.Length);
            output.Close();
            response.Close();
        }
    }
}
