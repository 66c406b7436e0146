/*
 * Guesses a cell type from response text. After trimming, it tries true or false, then an integer,
 * then a decimal, then a date, and otherwise keeps the string. A "micro" source format divides
 * numbers by one million, and SkipDates keeps date-like text as text.
 */
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    public class AutoConverter : IConverter
    {
        public string SourceFormat { get; set; }
        public bool SkipDates { get; set; }

        public AutoConverter() { }

        public AutoConverter(XElement xElement) : this() // instance constructor
        {
            LoadConfig(xElement);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            // Null or empty input becomes an empty-string cell.
            if (string.IsNullOrEmpty(input))
                return new ResultCell("");

            input = input.Trim();
            // The match ignores case, so "TRUE" and "False" both become booleans.
            if (input.ToLower().Equals("true"))
                return new ResultCell(true);
            if (input.ToLower().Equals("false"))
                return new ResultCell(false);

            if (StringUtils.IsInteger(input))
            {
                var ret = int.Parse(input);

                // In micro format the value is divided as a double, so "2500000" gives 2.5.
                if (SourceFormat != null && SourceFormat.ToLower().Equals("micro"))
                    return new ResultCell(ret / 1000000.0);

                return new ResultCell(ret);
            }

            if (StringUtils.IsDouble(input))
            {
                // A single comma with no dot is read as the decimal point, so "3,5" gives 3.5. Any
                // other text, such as "1,234.5", is parsed as written in the current culture.
                var ret = input.Count((x) => x == ',') == 1 && !input.Contains(".") ? double.Parse(input.Replace(",", "."), CultureInfo.InvariantCulture) : double.Parse(input);

                if (SourceFormat != null && SourceFormat.ToLower().Equals("micro"))
                    ret /= 1000000;

                return new ResultCell(ret);
            }

            if (StringUtils.IsDateTime(input) && !SkipDates)
                return new ResultCell(System.DateTime.Parse(input));

            return new ResultCell(input);
        }

        public void LoadConfig(XElement x)
        {
            if (x == null) return;

            // Reads the shared Converter.SourceFormat attribute and the AutoConverter.SkipDates
            // attribute specific to this converter.
            this.SourceFormat = x.AttributeValueOrDefault<string>("Converter.SourceFormat");
            this.SkipDates = x.AttributeValueOrDefault<bool>("AutoConverter.SkipDates");
        }
    }
}
