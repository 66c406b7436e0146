using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using System;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    public class DoubleConverter : IConverter
    {
        public string ResultFormat { get; set; }

        public DoubleConverter()
        {
        }

        public DoubleConverter(XElement config) : this()
        {
            LoadConfig(config);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            double dblCoverted;
            ResultCell cell;

            try
            {
                // Empty input and "N/A" both become 0 rather than a blank cell.
                if (input.IsNullOrEmpty())
                {
                    dblCoverted = 0.0;
                }
                else if (input == "N/A")
                {
                    dblCoverted = 0.0;
                }
                else if (input.EndsWith("%"))
                {
                    // http://stackoverflow.com/questions/3608828/percentage-as-a-double-in-c
                    dblCoverted = Double.Parse(input.Substring(0, input.Length - 1)) / 100.00;
                }
                else if (input.Contains("e") && input.Contains(""))
                {
                    dblCoverted = Double.Parse(input);
                }
                else
                {
                    // Dollar signs are stripped before parsing in the current culture, so "$19.99"
                    // gives 19.99.
                    dblCoverted = Double.Parse(input.Replace("$", ""));
                }

                cell = new ResultCell(dblCoverted) { NumberFormat = this.ResultFormat };
            }
            catch (Exception)
            {
                throw new Exception("Invalid String " + Identifier + " Cannot convert to Double ");
            }
            return cell;
        }

        public void LoadConfig(XElement x)
        {
            if (x == null)
            {
                return;
            }

            ResultFormat = x.AttributeValueOrDefault<string>("ResultFormat", null);
        }
    }
}
