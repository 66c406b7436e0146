namespace SeoToolsOAuthCommon
{
    public class OAuthStartProcessNotification
    {
        public OAuthClientState OAuthClientState { get; set; }
        public bool SeoToolsStoreIsAuthenticated { get; set; }

        /// <summary>
        /// A Website URL that must be activated in order to authenticate with the OAuth provider.
        /// </summary>
        public string OAuthRequestUri { get; set; }
        /// <summary>
        /// Holds the same kind of value as OAuthClientRequest.AuthenticatorType.
        /// </summary>
        public string AuthenticatorType { get; set; }
    }
}
