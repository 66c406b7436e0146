/*
 * Turns fetched text into a text result cell, trimmed of leading and trailing whitespace.
 */
using SeoTools.UI.TaskPaneWizard;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    public class StringConverter : IConverter
    {
        public StringConverter()
        {
            
        }

        public StringConverter(XElement xElement) : this()
        {
            LoadConfig(xElement);
        }

        public ResultCell Convert(string input, string Identifier)
        {
            // Null or empty input becomes an empty-string cell, so the cell never holds null.
            if (string.IsNullOrEmpty(input))
            {
                return new ResultCell(string.Empty);
            }

            return new ResultCell(input.Trim());
        }

        public void LoadConfig(XElement x)
        {}
    }
}
