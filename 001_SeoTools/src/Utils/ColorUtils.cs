/*
 * Colour helpers for the NiceColors worksheet function: colours that go with a base colour, found
 * by turning its hue round the colour wheel in equal steps.
 */
using System.Drawing;

namespace SeoTools.Utils
{
    public static class ColorUtils
    {
        /// <summary>
        /// The base colour (an HTML colour such as "#aa00ee" or a name such as "pink") and
        /// howMany - 1 more that share its saturation and luminosity, their hues spread evenly
        /// round the wheel, as one column of "#rrggbb" texts ("rrggbb" with skipHash). An unknown
        /// colour name throws.
        /// </summary>
        public static object[,] NiceColors(string baseColor, int howMany, bool skipHash)
        {
            var start = new HSLColor(ColorTranslator.FromHtml(baseColor));
            var result = new object[howMany, 1];
            for (var i = 0; i < howMany; i++)
            {
                // The wheel wraps at 240, so the setter's clamping never cuts a hue.
                Color color = new HSLColor((start.Hue + 240.0 * i / howMany) % 240, start.Saturation, start.Luminosity);
                var hex = $"{color.R:x2}{color.G:x2}{color.B:x2}";
                result[i, 0] = skipHash ? hex : "#" + hex;
            }
            return result;
        }
    }
}
