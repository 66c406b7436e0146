/*
 * Turns fetched text such as "1,234" or "13K" into a whole-number result cell. Convert handles
 * empty input and passes everything else to _Convert, which strips separators, expands a K or M
 * suffix, and otherwise keeps only the digits.
 */
using SeoTools.UI.TaskPaneWizard;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    public class IntConverter : IConverter
    {
        public IntConverter()
        {
            
        }

        public IntConverter(XElement xElement) : this()
        {
            LoadConfig(xElement);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            // Null or empty input yields a cell holding 0 rather than an error.
            if (string.IsNullOrEmpty(input))
            {
                return new ResultCell(0);
            }                
            
            return new ResultCell(_Convert(input));
        }

        private long _Convert(string input)
        {
            // Commas, spaces and the HTML non-breaking space entities are all dropped, so
            // "1,234" becomes 1234.
            input = input
                .Replace(",", "")
                .Replace("&#160;", "")
                .Replace(" ", "")
                .Replace("&nbsp;", "");

            // convert 13K into 13000 & 13k into 13000
            if (input.EndsWith("K", System.StringComparison.InvariantCultureIgnoreCase))
            {
                input = input.Substring(0, input.Length - 1);
                // The multiplier is applied only when the remainder parses as a number; for
                // example "13k" gives 13 * 1000 = 13000.
                decimal value;
                if (decimal.TryParse(input, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    return (long)(value * 1000);
                }

            }

            // convert 13M into 13000000
            if (input.EndsWith("M", System.StringComparison.InvariantCultureIgnoreCase))
            {
                input = input.Substring(0, input.Length - 1);
                decimal value;
                if (decimal.TryParse(input, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    return (long)(value * 1000000);
                }

            }

            // The fallback keeps only digit characters, so "abc" ends up empty and returns 0; a
            // digit run too long for a long makes long.Parse throw.
            input = new string(input.Where(char.IsDigit).ToArray());
            if (string.IsNullOrEmpty(input))
            {
                return 0;
            }

            return long.Parse(input);
        }

        public void LoadConfig(XElement x)
        {}
    }
}
