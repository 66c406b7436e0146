/*
 * Data carried back to the client about one OAuth sign-in: progress text, a failure reason, or the
 * credentials obtained once the flow ends. Every notification inherits the same OAuthClientState
 * from the base class, so the receiver can tell which pending request it belongs to. Two
 * completion shapes exist, one for token-and-refresh results with an expiry and user id, and one
 * for OAuth 1 credential sets.
 */
using System;
using System.Globalization;

namespace SeoToolsOAuthCommon
{
    public class OAuthClientNotification
    {
        /// <summary>
        /// Set only through the constructor chain in the shown code, so each subclass carries the
        /// correlating request id.
        /// </summary>
        public OAuthClientState OAuthClientState { get; set; }

        public OAuthClientNotification(OAuthClientState oAuthClientState)
        {
            OAuthClientState = oAuthClientState;
        }
    }

    public class OAuthClientNotificationComplete : OAuthClientNotification
    {
        public OAuthClientNotificationComplete(OAuthClientState state, string accessToken, string refreshToken, DateTime? expiresAtUtc, string userId) : base(state)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            // The expiry is stored as round-trip "O" text in the invariant culture, so it looks
            // the same on any locale and parses back to the same instant; a null expiry stays
            // null.
            ExpiresAtUtc = expiresAtUtc?.ToString("O", CultureInfo.InvariantCulture);
            UserId = userId;
        }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string ExpiresAtUtc { get; set; }
        public string UserId { get; set; }
    }

    public class OAuthClientNotificationFailed : OAuthClientNotification
    {
        public string ErrorReason { get; set; }
        public OAuthClientNotificationFailed(OAuthClientState state, string errorReason) : base(state)
        {
            ErrorReason = errorReason;
        }
    }

    public class OAuthClientNotificationOAuthOneComplete : OAuthClientNotification
    {
        /// <summary>
        /// OAuth 1 results carry the consumer key and secret along with the access token pair,
        /// instead of a refresh token and expiry.
        /// </summary>
        public string OAuthOneAccessToken { get; set; }
        public string OAuthOneAccessTokenSecret { get; set; }
        public string OAuthOneConsumerKey { get; set; }
        public string OAuthOneConsumerSecret { get; set; }

        public OAuthClientNotificationOAuthOneComplete(OAuthClientState state, string oAuthOneAccessToken,
            string oAuthOneAccessTokenSecret, string oAuthOneConsumerKey, string oAuthOneConsumerSecret) : base(state)
        {
            OAuthOneAccessToken = oAuthOneAccessToken;
            OAuthOneAccessTokenSecret = oAuthOneAccessTokenSecret;
            OAuthOneConsumerKey = oAuthOneConsumerKey;
            OAuthOneConsumerSecret = oAuthOneConsumerSecret;
        }
    }

    public class OAuthClientNotificationProgress : OAuthClientNotification
    {
        public string Message { get; set; }

        public OAuthClientNotificationProgress(OAuthClientState state, string message) : base(state)
        {
            Message = message;
        }
    }
}
