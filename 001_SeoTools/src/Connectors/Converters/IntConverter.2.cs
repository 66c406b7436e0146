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

        public IntConverter(XElement config) : this()
        {
            LoadConfig(config);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new ResultCell(0);
            }
            return new ResultCell(ToInt(input));
        }

        private long ToInt(string input)
        {
            // These fragments are removed before the suffix checks.
            input = input.Replace(". ", "")
                         .Replace(".1", "")
                         .Replace(".2", "")
                         .Replace("k ", "")
                         .Replace("K ", "")
                         .Replace(",", "")
                         .Replace(" ", "");

            // The M suffix ignores case: "3M" gives 3000000. If anything but digits is left, the
            // result is 0, so "1.5M" gives 0.
            if (input.EndsWith("M", System.StringComparison.InvariantCultureIgnoreCase))
            {
                input = input.Substring(0, input.Length - 1);
                if (!input.All(char.IsDigit))
                {
                    return 0;
                }
                else
                {
                    return long.Parse(input) * 1000000;
                }
            }
            else if (input.EndsWith("k", System.StringComparison.InvariantCultureIgnoreCase))
            {
                input = input.Substring(0, input.Length - 1);
                input = new string(input.Where(c => char.IsDigit(c)).ToArray());
                if (!input.All(char.IsDigit))
                {
                    return 0;
                }
                // Returns 0 when nothing is left, instead of letting long.Parse throw.
                if (input == "")
                    return 0;
                return long.Parse(input) * 1000;
            }
            else
            {
                // Without a suffix this is a plain long parse, which throws on decimals or text.
                return long.Parse(input);
            }
        }

        public void LoadConfig(XElement x)
        {
        }
    }
}
