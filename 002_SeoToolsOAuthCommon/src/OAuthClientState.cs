using System;

namespace SeoToolsOAuthCommon
{
    /// <summary>
    /// The state passed into the OAuth2 redirect url. We use this state to correlate the PC user web browser window with a C# DLL automation procedure running on the same PC
    /// </summary>
    public class OAuthClientState
    {
        public OAuthClientState(Guid requestId)
        {
            RequestId = requestId;
        }
        /// <summary>
        /// Get-only with the identifier set through the constructor, so Json.NET fills it by
        /// matching the constructor parameter name when reading.
        /// </summary>
        public Guid RequestId { get; }

        /// <summary>
        /// Excluded from JSON because it is derived from RequestId and would only duplicate it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string FormattedRequestId => OAuthHelpers.GetFormattedRequestIdFromGuid(RequestId);

        public string SerializeToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
