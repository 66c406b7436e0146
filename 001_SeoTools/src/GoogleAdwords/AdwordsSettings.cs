using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.GoogleAdwords
{
    /// <summary>
    /// Settings live under the shared settings file's "google_adwords" element. The refresh token
    /// is kept encrypted in its "oauth" child.
    /// </summary>
    public class AdwordsSettings
    {
        public bool StayAuthenticated { get; set; } = false;
        public string RefreshToken { get; set; }
        public string DeveloperToken { get; set; }
        public string OAuthClientIdentifier { get; set; }
        public string OAuthClientSecret { get; set; }
        public long? DefaultLocation { get; set; }
        public long? DefaultLanguage { get; set; }

        /// <summary>
        /// Saves the whole shared file. Load reads StayAuthenticated and the OAuth client
        /// identifier and secret, but they are not written here.
        /// </summary>
        public void Save()
        {
            XElement googleAdWordsNode = SeoToolsSettings.Instance.GetRoot().GetOrBuildChildNodes("google_adwords");
            XElement oauthNode = googleAdWordsNode.GetOrBuildChildNodes("oauth"); //Encrypted content

            googleAdWordsNode.SetAttributeValue((XName) "developer_token", this.DeveloperToken);
            // A null value becomes an empty string, so the attribute is kept with an empty value
            // rather than removed.
            googleAdWordsNode.SetAttributeValue((XName) "default_location", this.DefaultLocation.ToString());
            googleAdWordsNode.SetAttributeValue((XName) "default_language", this.DefaultLanguage.ToString());
            
            // Encrypt the data using DataProtectionScope.CurrentUser. The result can be decrypted
            // only by the same current user.
            if (!string.IsNullOrEmpty(RefreshToken))
            {
                // Load data into protected XML
                byte[] secret = Encoding.Unicode.GetBytes(RefreshToken);
                // The entropy and the UTF-16 encoding must match Load, or the saved token cannot
                // be read back.
                byte[] protectedSecret = ProtectedData.Protect(secret, SeoToolsSettings.ProtectEntropy, DataProtectionScope.CurrentUser);

                oauthNode.SetValue(Convert.ToBase64String(protectedSecret));
            }
            else
            {
                //Lets make sure the old token is gone
                oauthNode.SetValue("");
            }
            
            SeoToolsSettings.Instance.Save();
        }

        /// <summary>
        /// Always returns an object. With no "google_adwords" element, StayAuthenticated is true
        /// and everything else keeps its default.
        /// </summary>
        public static AdwordsSettings Load()
        {
            //Lets make sure we have some basic values
            AdwordsSettings settings = new AdwordsSettings() { StayAuthenticated = true };
            XElement googleAdWordsNode = SeoToolsSettings.Instance.GetRoot().Element("google_adwords");
            if (googleAdWordsNode != null)
            {
                settings.StayAuthenticated = googleAdWordsNode.AttributeValueOrDefault("stay_authenticated", true);
                settings.DeveloperToken = googleAdWordsNode.AttributeValueOrDefault("developer_token", "");
                settings.OAuthClientIdentifier = googleAdWordsNode.AttributeValueOrDefault("oauth_client_identifier", "YOUR_OAUTH_CLIENT_ID");
                settings.OAuthClientSecret = googleAdWordsNode.AttributeValueOrDefault("oauth_client_secret", "YOUR_OAUTH_CLIENT_SECRET");
                settings.DefaultLocation = googleAdWordsNode.AttributeValueOrDefault("default_location", (long?)null);
                settings.DefaultLanguage = googleAdWordsNode.AttributeValueOrDefault("default_language", (long?)null);
                XElement oauthNode = googleAdWordsNode.Element("oauth"); //Encrypted content
                if (oauthNode != null)
                {
                    // Any failure, such as bad Base64 or a file encrypted by another Windows user,
                    // leaves RefreshToken null, so sign-in is needed again.
                    try
                    {
                        string tokenString = oauthNode.Value;
                        if (!string.IsNullOrEmpty(tokenString))
                        {
                            // Decrypt the data and store it as the refresh token.
                            byte[] secret = Convert.FromBase64String(tokenString);
                            byte[] unprotectedSecret = ProtectedData.Unprotect(secret, SeoToolsSettings.ProtectEntropy,
                                DataProtectionScope.CurrentUser);
                            settings.RefreshToken = Encoding.Unicode.GetString(unprotectedSecret);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return settings;
        }
    }    
}
