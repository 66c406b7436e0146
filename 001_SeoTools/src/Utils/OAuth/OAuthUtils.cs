using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace SeoTools.Utils.OAuth
{
    /// <summary>
    /// Signs a request with OAuth 1.0a (HMAC-SHA1) from the consumer and token keys of the HTTP
    /// settings, and gives the Authorization header.
    /// </summary>
    public static class OAuthUtils
    {
        public static string GetAuthenticationHeaderForRequest(Uri uri, string method, HttpSettings.OAuthSettings settings)
        {
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "oauth_consumer_key", settings.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString() },
                { "oauth_version", "1.0" }
            };
            if (!string.IsNullOrEmpty(settings.Token))
                parameters.Add("oauth_token", settings.Token);

            var signed = new List<KeyValuePair<string, string>>(parameters);
            var query = HttpUtility.ParseQueryString(uri.Query);
            foreach (string key in query.AllKeys.Where(k => k != null))
                signed.Add(new KeyValuePair<string, string>(key, query[key]));
            var normalized = string.Join("&", signed
                .Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value)))
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));
            var baseUrl = uri.GetLeftPart(UriPartial.Path);
            var signatureBase = (string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant()) + "&" + Encode(baseUrl) + "&" + Encode(normalized);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(settings.ConsumerSecret) + "&" + Encode(settings.TokenSecret))))
            {
                parameters.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase))));
            }
            return "OAuth " + string.Join(", ", parameters.Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
        }

        /// <summary>Percent-encoding of RFC 3986, which OAuth signatures use.</summary>
        static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? "").Replace("!", "%21").Replace("*", "%2A").Replace("'", "%27").Replace("(", "%28").Replace(")", "%29");
        }
    }
}
