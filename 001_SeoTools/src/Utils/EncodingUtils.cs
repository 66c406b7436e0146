using System;
using System.Text;

namespace SeoTools.Utils
{
    public class EncodingUtils
    {
        /// <summary>
        /// Null or unknown names, or any other failure, return fallbackEncoding instead of
        /// throwing.
        /// </summary>
        public static Encoding TryGetEncoding(string encodingName, Encoding fallbackEncoding)
        {
            try
            {
                return Encoding.GetEncoding(encodingName);
            }
            catch (Exception e)
            {
                return fallbackEncoding;
            }
        }
    }
}
