/*
 * Pairs a token string with a user id.
 */
namespace SeoToolsOAuthCommon
{
    public class OAuthRevokeToken
    {
        public string Token { get; set; }
        public string UserId { get; set; }
    }
}
