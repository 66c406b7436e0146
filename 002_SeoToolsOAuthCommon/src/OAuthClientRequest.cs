/*
 * Request that pairs the correlation state and an authenticator type with store authentication
 * details.
 */
namespace SeoToolsOAuthCommon
{
    public class OAuthClientRequest
    {
        public OAuthClientState OAuthClientState { get; set; }
        public string AuthenticatorType { get; set; }
        public SeoToolsStoreAuthRequest ClientSeoToolsStoreAuthRequest { get; set; }       
    }
}
