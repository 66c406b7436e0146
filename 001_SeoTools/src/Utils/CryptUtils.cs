using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SeoTools.Utils
{
    /// <summary>
    /// Signs the fields of a store request or response with the shared store secret, so each side
    /// can check that the other built the message.
    /// </summary>
    public static class CryptUtils
    {
        public static string HashForInput(object[] input, string secret)
        {
            var text = string.Join("|", input.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret ?? "")))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        public static bool ValidateInput(object[] input, string secret, string hash)
        {
            return hash != null && hash == HashForInput(input, secret);
        }
    }
}
