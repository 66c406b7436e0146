/*
 * Builds the string that identifies a cached response from the URL and/or request body, as chosen
 * by the settings' key-component flags. It keeps the key under 512 UTF-8 bytes by moving from raw
 * text to compressed text and then to a hash.
 */
using LiteDB;
using SeoTools.Utils;
using SeoTools.Properties;

namespace SeoTools
{
    public static class SeoToolsCacheKeyBuilder
    {
        public static string Build(string url, HttpSettings httpSettings)
        {
            var cacheKeyComponents = httpSettings.CacheKeyComponents;
            var cacheKeyBuilder = new System.Text.StringBuilder();

            if (cacheKeyComponents.HasFlag(HttpSettings.CacheKeyComponent.Url))
            {
                cacheKeyBuilder.Append(url);
            }
            if (cacheKeyComponents.HasFlag(HttpSettings.CacheKeyComponent.RequestBody))
            {
                cacheKeyBuilder.Append(httpSettings.RequestBody);
            }

            var fullCacheKey = cacheKeyBuilder.ToString();

            // For example, with only the Url flag set and a 100-byte URL, the key is the URL
            // itself. A 700-byte key is compressed first and is hashed only if it is still 512
            // bytes or more.
            if (System.Text.Encoding.UTF8.GetByteCount(fullCacheKey) < 512)
            {
                return fullCacheKey;
            }

            // Lets try compressing it
            fullCacheKey = StringUtils.CompressString(fullCacheKey);
            if (System.Text.Encoding.UTF8.GetByteCount(fullCacheKey) < 512)
            {
                return fullCacheKey;
            }

            // Even compressed we're going over the 512 byte limit, convert to a fixed length hash
            fullCacheKey = StringUtils.ComputeSHA512Hash(fullCacheKey);

            return fullCacheKey;
        }
    }
}
