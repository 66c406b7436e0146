using System;
using System.Drawing;
using System.IO;

// ReSharper disable once CheckNamespace

namespace SeoTools.Utils
{
    public static class DrawingUtils
    {
        /// <summary>
        /// Any failure, including null, invalid base64 or bytes that are not an image, yields null
        /// rather than an exception.
        /// </summary>
        public static Image ImageFromBase64(string base64)
        {
            try
            {
                byte[] binaryData = Convert.FromBase64String(base64);
                var ms = new MemoryStream(binaryData);
                return Image.FromStream(ms);
            } catch (Exception e)
            {
                return null;
            }
        }
    }
}
