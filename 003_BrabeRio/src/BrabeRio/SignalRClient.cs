/*
 * Opens a SignalR hub connection for one OAuth request, asks the hub to start the OAuth process,
 * and passes the hub's later progress, failure and completion notifications on to static .NET
 * events. Connect registers the request id in a static dictionary shared by all calls, builds the
 * connection with the caller's proxy, wires the handlers, starts the connection and invokes
 * "StartOAuthProcess". Each handler raises its event only for request ids present in that
 * dictionary. The failure handler and both completion handlers then close the connection, as does
 * cancelling the caller's token. A connection that closes restarts after a short random delay
 * until CloseAndDispose detaches that handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Exceptionless;
using SeoToolsOAuthCommon;

namespace BrabeRio
{
    public class SignalRClient
    {
        /// <summary>
        /// Payload for OAuthClientNotificationProgressEvent, holding the hub's message text and the
        /// request id it belongs to.
        /// </summary>
        public class OAuthClientNotificationProgressEventArgs : EventArgs
        {
            public Guid RequestId { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Payload for OAuthClientNotificationFailedEvent; the event is raised just before the hub
        /// connection for that request is closed.
        /// </summary>
        public class OAuthClientNotificationFailedEventArgs : EventArgs
        {
            public Guid RequestId { get; set; }
            public string ErrorReason { get; set; }
        }

        /// <summary>
        /// Payload for OAuthClientNotificationCompleteEvent, holding the token fields copied
        /// unchanged from the hub's completion notification.
        /// </summary>
        public class OAuthClientNotificationCompleteEventArgs : EventArgs
        {
            public Guid RequestId { get; set; }

            public string AccessToken { get; set; }

            public string RefreshToken { get; set; }

            /// <summary>
            /// Kept as the string the hub sent; nothing here parses it into a DateTime.
            /// </summary>
            public string ExpiresAtUtc { get; set; }

            public string UserId { get; set; }
        }

        /// <summary>
        /// Payload for the OAuth 1 completion event, holding the token, token secret, consumer key
        /// and consumer secret from the hub notification.
        /// </summary>
        public class OAuthClientNotificationOAuthOneCompleteEventArgs : EventArgs
        {
            public Guid RequestId { get; set; }

            public string OAuthOneAccessToken { get; set; }

            public string OAuthOneAccessTokenSecret { get; set; }

            public string OAuthOneConsumerKey { get; set; }

            public string OAuthOneConsumerSecret { get; set; }
        }

        /// <summary>
        /// Maps each request id registered by Connect to the UTC time it was registered. It is
        /// static, so every connection in the process shares it, and the handlers use it as a
        /// filter on incoming notifications.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, DateTime> CurrentOAuthRequests = new System.Collections.Concurrent.ConcurrentDictionary<Guid, DateTime>();

        /// <summary>
        /// Shared client through which Connect reports early-exit logs and caught exceptions.
        /// </summary>
        private static readonly ExceptionlessClient ExceptionlessClient = new ExceptionlessClient("YOUR_EXCEPTIONLESS_API_KEY");

        /// <summary>
        /// Because these events are static, subscribers receive notifications from every connection
        /// and must tell requests apart by RequestId; there is no instance, so the sender is
        /// typeof(SignalRClient).
        /// </summary>
        public static event EventHandler<OAuthClientNotificationProgressEventArgs> OAuthClientNotificationProgressEvent;
        public static event EventHandler<OAuthClientNotificationFailedEventArgs> OAuthClientNotificationFailedEvent;
        public static event EventHandler<OAuthClientNotificationCompleteEventArgs> OAuthClientNotificationCompleteEvent;
        public static event EventHandler<OAuthClientNotificationOAuthOneCompleteEventArgs> OAuthClientNotificationOAuthOneCompleteEvent;

        /// <summary>
        /// Returns the hub's start response when it is authenticated and has a non-blank
        /// OAuthRequestUri. Otherwise, and for any exception except TimeoutException, it returns a
        /// non-authenticated result built from the request's AuthenticatorType and
        /// OAuthClientState. Token results arrive later through the static events.
        /// </summary>
        public static async Task<OAuthStartProcessNotification> Connect(OAuthClientRequest request, IWebProxy proxy, System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            // Declared before the local functions so they capture this variable and see the
            // connection assigned further down.
            HubConnection hubConnection = null;

            async Task ReconnectOnClosed(Exception error)
            {
                try
                {
                    // Waits a whole number of seconds from 0 to 4, because Next(0, 5) yields 0 to
                    // 4; a draw of 3 delays 3000 ms, so restarts are spread out instead of
                    // happening at once.
                    await Task.Delay(new Random().Next(0, 5) * 1000);
                    // ObjectDisposedException is swallowed, so a connection that CloseAndDispose
                    // disposed during the delay ends this quietly; other exceptions are not caught
                    // here.
                    await hubConnection.StartAsync(cancellationTokenSource.Token);
                }
                catch (ObjectDisposedException)
                {
                }
            }

            // Declared async void so it can serve directly as the cancellation callback and be
            // called from the handlers without awaiting. It returns at once if no connection was
            // built yet, for example when TryAdd failed.
            async void CloseAndDispose()
            {
                try
                {
                    if (hubConnection == null)
                    {
                        return;
                    }
                    // Detached first so that the Closed event raised by StopAsync does not start
                    // the connection again.
                    hubConnection.Closed -= ReconnectOnClosed;
                    await hubConnection.StopAsync(cancellationTokenSource.Token);
                    await hubConnection.DisposeAsync();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            try
            {
                // For a duplicate request id, TryAdd returns false. The exception thrown here is
                // caught by the general handler below, so the caller gets the non-authenticated
                // result and no connection is created.
                if (!CurrentOAuthRequests.TryAdd(request.ClientSeoToolsStoreAuthRequest.RequestId, DateTime.UtcNow))
                {
                    throw new Exception($"Failed to add requestId {request.ClientSeoToolsStoreAuthRequest.RequestId} to {nameof(CurrentOAuthRequests)}");
                }
                // The request id goes into the query string of the hub URL, in the request state's
                // formatted form.
                hubConnection = new HubConnectionBuilder()
              .WithUrl($"https://oauth.auth-relay.example/hubs/oauth?requestId={request.OAuthClientState.FormattedRequestId}", options =>
              {
                  // The proxy is set here for the HTTP transports and separately below for the
                  // WebSocket transport, since each reads its own setting.
                  options.Proxy = proxy;
                  options.WebSocketConfiguration = socketOptions =>
                  {
                      socketOptions.Proxy = proxy;
                  };
                  // Ignores the handler SignalR passes in and returns a new one that uses the same
                  // proxy and allows up to 10 concurrent connections per server.
                  options.HttpMessageHandlerFactory = handler =>
                  {
                      var newHandler = new HttpClientHandler()
                      {
                         MaxConnectionsPerServer = 10,
                         Proxy = proxy,
                      };
                      return newHandler;
                  };
              })
              .AddNewtonsoftJsonProtocol()
              .Build();

                //Auto Reconnect if error.
                hubConnection.Closed += ReconnectOnClosed;

                // Ignores notifications whose request id was not registered through Connect. A
                // progress notification leaves the connection open.
                hubConnection.On<OAuthClientNotificationProgress>("ClientNotificationProgress", (progressNotification) =>
                {
                    if (CurrentOAuthRequests.ContainsKey(progressNotification.OAuthClientState.RequestId))
                    {
                        var message = progressNotification.Message;
                        OAuthClientNotificationProgressEvent?.Invoke(typeof(SignalRClient),
                            new OAuthClientNotificationProgressEventArgs()
                            {
                                Message = message,
                                RequestId = progressNotification.OAuthClientState.RequestId
                            });
                    }
                });

                // A failure ends the request: after the event is raised, the connection is closed.
                hubConnection.On<OAuthClientNotificationFailed>("ClientNotificationFailed", (progressNotification) =>
                {
                    if (CurrentOAuthRequests.ContainsKey(progressNotification.OAuthClientState.RequestId))
                    {
                        var errorReason = progressNotification.ErrorReason;
                        OAuthClientNotificationFailedEvent?.Invoke(typeof(SignalRClient),
                            new OAuthClientNotificationFailedEventArgs()
                            {
                                ErrorReason = errorReason,
                                RequestId = progressNotification.OAuthClientState.RequestId
                            });
                        //Cleanup
                        CloseAndDispose();
                    }
                });

                hubConnection.On<OAuthClientNotificationComplete>
                ("ClientNotificationComplete",
                    (completedNotification) =>
                    {
                        // The event is raised first and the connection closed afterwards, so
                        // nothing more arrives on this connection after a completion.
                        if (CurrentOAuthRequests.ContainsKey(completedNotification.OAuthClientState.RequestId))
                        {
                            var accessToken = completedNotification.AccessToken;
                            var refreshToken = completedNotification.RefreshToken;
                            var expiresAtUtc = completedNotification.ExpiresAtUtc;
                            var userId = completedNotification.UserId;

                            OAuthClientNotificationCompleteEvent?.Invoke(typeof(SignalRClient),
                                new OAuthClientNotificationCompleteEventArgs()
                                {
                                    AccessToken = accessToken,
                                    RefreshToken = refreshToken,
                                    ExpiresAtUtc = expiresAtUtc,
                                    UserId = userId,
                                    RequestId = completedNotification.OAuthClientState.RequestId
                                });
                            //Cleanup
                            CloseAndDispose();
                        }
                    });

                hubConnection.On<OAuthClientNotificationOAuthOneComplete>
                ("ClientNotificationOAuthOneComplete",
                    (completedNotification) =>
                    {
                        // Same pattern for OAuth 1 results: check the registered request id, raise
                        // the event, then close.
                        if (CurrentOAuthRequests.ContainsKey(completedNotification.OAuthClientState.RequestId))
                        {
                            var oauthOneAccessToken = completedNotification.OAuthOneAccessToken;
                            var oauthOneAccessTokenSecret = completedNotification.OAuthOneAccessTokenSecret;
                            var oauthOneConsumerKey = completedNotification.OAuthOneConsumerKey;
                            var oauthOneConsumerSecret = completedNotification.OAuthOneConsumerSecret;

                            OAuthClientNotificationOAuthOneCompleteEvent?.Invoke(typeof(SignalRClient),
                                new OAuthClientNotificationOAuthOneCompleteEventArgs()
                                {
                                    OAuthOneAccessToken = oauthOneAccessToken,
                                    OAuthOneAccessTokenSecret = oauthOneAccessTokenSecret,
                                    OAuthOneConsumerKey = oauthOneConsumerKey,
                                    OAuthOneConsumerSecret = oauthOneConsumerSecret,
                                    RequestId = completedNotification.OAuthClientState.RequestId
                                });
                            //Cleanup
                            CloseAndDispose();
                        }
                    });

                //Cleanup Events
                cancellationTokenSource.Token.Register(CloseAndDispose);

                // All handlers are registered before StartAsync, so a notification that arrives
                // right after connecting has a handler. If the token is already cancelled,
                // StartAsync throws and the general catch returns the non-authenticated result.
                await hubConnection.StartAsync(cancellationTokenSource.Token);
                // Sends the whole request to the hub method and waits for the
                // OAuthStartProcessNotification it returns.
                var response =
                    await hubConnection.InvokeAsync<OAuthStartProcessNotification>("StartOAuthProcess", request);
                if (response == null || !response.SeoToolsStoreIsAuthenticated)
                {
                    // For a null response, the log reads "null response" and shows an empty
                    // authenticated value, since response?.SeoToolsStoreIsAuthenticated is null in
                    // that case.
                    ExceptionlessClient.SubmitLog($"Exit 1: response: {(response == null ? "null response" : JsonConvert.SerializeObject(response))}, authenticated: {response?.SeoToolsStoreIsAuthenticated}");
                    return new OAuthStartProcessNotification()
                    {
                        AuthenticatorType = request.AuthenticatorType,
                        OAuthRequestUri = null,
                        OAuthClientState = request.OAuthClientState,
                        SeoToolsStoreIsAuthenticated = false
                    };
                }

                // An authenticated response whose OAuthRequestUri is null, empty or whitespace is
                // also returned as non-authenticated.
                if (string.IsNullOrWhiteSpace(response.OAuthRequestUri))
                {
                    ExceptionlessClient.SubmitLog($"Exit 2: response: {JsonConvert.SerializeObject(response)}");
                    return new OAuthStartProcessNotification()
                    {
                        AuthenticatorType = request.AuthenticatorType,
                        OAuthRequestUri = null,
                        OAuthClientState = request.OAuthClientState,
                        SeoToolsStoreIsAuthenticated = false
                    };
                }
                return response;
            }
            catch (TimeoutException tEx)
            {
                // A timeout is logged, the connection is closed, and the exception is rethrown to
                // the caller, unlike other failures.
                ExceptionlessClient.SubmitException(tEx);
                //Cleanup
                CloseAndDispose();
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception, including the duplicate-id one thrown above, is logged and
                // the connection torn down, and it becomes a non-authenticated result.
                ExceptionlessClient.SubmitException(ex);
                //Cleanup
                CloseAndDispose();
                return new OAuthStartProcessNotification()
                {
                    AuthenticatorType = request.AuthenticatorType,
                    OAuthRequestUri = null,
                    OAuthClientState = request.OAuthClientState,
                    SeoToolsStoreIsAuthenticated = false
                };
            }
        }
    }
}
