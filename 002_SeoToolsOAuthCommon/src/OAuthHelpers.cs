/*
 * Extension method turning a request GUID into lowercase hyphenated 8-4-4-4-12 text without
 * braces.
 */
using System;

namespace SeoToolsOAuthCommon
{
    public static class OAuthHelpers 
    {
        public static string GetFormattedRequestIdFromGuid(this Guid guid)
        {
            return guid.ToString("D");
        }
    }
}
