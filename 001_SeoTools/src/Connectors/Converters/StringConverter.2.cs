using SeoTools.UI.TaskPaneWizard;
using System.Xml.Linq;

namespace SeoTools.Connectors.Converters
{
    public class StringConverter : IConverter
    {
        public StringConverter()
        {
        }

        public StringConverter(XElement config) : this()
        {
            LoadConfig(config);
        }

        /// <summary>
        /// Null or empty input becomes an empty string, and other input is trimmed, so the cell
        /// never holds null.
        /// </summary>
        public ResultCell Convert(string input, string Identifier)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new ResultCell("");
            }
            return new ResultCell(input.Trim());
        }

        public void LoadConfig(XElement x)
        {
        }
    }
}
