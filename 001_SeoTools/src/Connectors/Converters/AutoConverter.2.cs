using ExcelDna.Integration;
using SeoTools.Utils;
using SeoTools.UI.Connector;
using SeoTools.UI.TaskPaneWizard;
using System;
using System.Xml.Linq;
using SeoTools.Connectors;
using SeoTools.Connectors.Parsers;

namespace SeoTools.Connectors.Converters
{
    public class AutoConverter : IConverter
    {
        public AutoConverter()
        {

        }

        public AutoConverter(XElement x) : this()
        {
            this.LoadConfig(x);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            // Checked before Trim so that null never reaches it.
            if (input.IsNullOrEmpty())
            {
                return new ResultCell("");
            }
            
            // Order matters: booleans, then integers, then doubles, then dates. So "42" becomes an
            // int rather than a double or a date.
            input = input.Trim();
            
            // Case-insensitive, so "TRUE" and "True" both match.
            if (input.ToLower().Equals("true"))
            {
                return new ResultCell(true);
            }

            if (input.ToLower().Equals("false"))
            {
                return new ResultCell(false);
            }

            if (SeoTools.Utils.StringUtils.IsInteger(input))
            {
                return new ResultCell(int.Parse(input));
            }

            if (SeoTools.Utils.StringUtils.IsDouble(input))
            {
                // double.Parse uses the current culture, so DECIMAL_POINT_EN is first swapped for
                // DECIMAL_POINT_CULTURE.
                return new ResultCell(double.Parse(input.Replace(Constants.DECIMAL_POINT_EN, Constants.DECIMAL_POINT_CULTURE)));
            }

            if (SeoTools.Utils.StringUtils.IsDateTime(input))
            {
                return new ResultCell(DateTime.Parse(input));
            }

            return new ResultCell(input);
        }

        public void LoadConfig(XElement x)
        {
            
        }
    }
}
