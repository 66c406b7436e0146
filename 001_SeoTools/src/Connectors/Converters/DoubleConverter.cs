/*
 * Converts response text into a number cell. It handles blanks, percent signs and comma decimals,
 * can scale micro values, and rethrows any parse failure as an exception that names the field.
 */
using System;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    public class DoubleConverter : IConverter
    {
        public string ResultFormat { get; set; }
        public string SourceFormat { get; set; }

        public DoubleConverter() { }

        public DoubleConverter(XElement xElement) : this() // instance constructor
        {
            LoadConfig(xElement);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            
            try
            {
                double value;
                // Each of these placeholder texts becomes 0.
                if (String.IsNullOrEmpty(input) || input == "%" || input == "\r\n" || input == "--")
                {
                    value = 0.0;
                }
                else if (input.EndsWith("%"))
                {
                    // A trailing percent sign divides by 100, so "50%" gives 0.5.
                    value = double.Parse(input.Substring(0, input.Length - 1)) / 100.0;
                }
                else if (input.Contains(",") && input.Contains("."))
                {
                    // When the text has both a comma and a dot, it is parsed as written in the
                    // current culture, so "1,234.5" gives 1234.5 under en-US.
                    value = double.Parse(input);
                }
                else
                {
                    // A lone comma is read as the decimal point, so "3,5" gives 3.5.
                    value = double.Parse(input.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                }
                if (SourceFormat != null && SourceFormat.ToLower().Equals("micro"))
                {
                    // Micro scaling ignores case, so 2500000 becomes 2.5.
                    value /= 1000000;
                }
                return new ResultCell(value)
                {
                    NumberFormat = ResultFormat
                };
            }
            catch (Exception)
            {
                // The Identifier shows which field failed. The original exception is not attached.
                throw new Exception($"Invalid Double converter (Id: {Identifier})");
            }
        }

        public void LoadConfig(XElement x)
        {
            if (x == null) return;

            this.ResultFormat = x.AttributeValueOrDefault<string>("Converter.ResultFormat");
            this.SourceFormat = x.AttributeValueOrDefault<string>("Converter.SourceFormat");
        }
    }
}
