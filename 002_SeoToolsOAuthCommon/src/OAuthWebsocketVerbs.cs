/*
 * Message type names for the websocket exchange; each value equals its field name, and four of
 * them mirror the notification class names.
 */
namespace SeoToolsOAuthCommon
{
    public class OAuthWebsocketVerbs
    {
        public const string StartOAuthProcess = "StartOAuthProcess";
        public const string ClientNotificationProgress = "ClientNotificationProgress";
        public const string ClientNotificationFailed = "ClientNotificationFailed";
        public const string ClientNotificationComplete = "ClientNotificationComplete";
        public const string ClientNotificationOAuthOneComplete = "ClientNotificationOAuthOneComplete";
    }
}
