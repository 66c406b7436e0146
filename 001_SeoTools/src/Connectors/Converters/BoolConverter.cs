/*
 * Turns text into a boolean cell. It either matches the text against a list of true words or, when
 * a bit mask is configured, tests the number's bits.
 */
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    public class BoolConverter : IConverter
    {
        /// <summary>
        /// Default true words, compared after trimming and lowercasing. LoadConfig may replace
        /// them.
        /// </summary>
        private string[] _trueIf = { "true", "yes", "1" };
        private long? trueIfBit;

        public BoolConverter() { }

        public BoolConverter(XElement xElement) : this() // instance constructor
        {
            LoadConfig(xElement);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            if (string.IsNullOrEmpty(input))
                return new ResultCell(false);

            // A null mask compares as false, so the word list is used. With mask 4, "6" is true (6
            // & 4 = 4) and "3" is false (3 & 4 = 0).
            if (trueIfBit > 0)
                return new ResultCell((trueIfBit & long.Parse(input)) == trueIfBit);

            input = input.ToLower().Trim();
            return new ResultCell(_trueIf.Contains(input));
        }

        public void LoadConfig(XElement x)
        {
            if (x == null) return;

            trueIfBit = x.AttributeValueOrDefault<long>("Converter.TrueIfBit");
            // The TrueIf list is read only when no bit mask is set. "Y; ja" becomes "y" and "ja".
            if (trueIfBit == 0)
            {
                var trueIf = x.AttributeValueOrDefault<string>("Converter.TrueIf");
                if (!string.IsNullOrEmpty(trueIf))
                {
                    _trueIf = trueIf.Split(';').Select((e) => e.Trim().ToLower()).Where((e) => !string.IsNullOrEmpty(e)).ToArray();
                }
            }
        }
    }
}
