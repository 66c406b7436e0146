/*
 * Picks a converter class from a type name and hands it the XML element, so the converter can read
 * its own Converter.* attributes.
 */
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    class ConverterFactory
    {
        public static IConverter Build(XElement xElement)
        {
            // A missing Converter attribute means plain string conversion.
            return ConverterFactory.Build(xElement.AttributeValueOrDefault<string>("Converter", "string"), xElement);
        }

        public static IConverter Build(string type, XElement xElement = null)
        {
            // Names are trimmed and matched regardless of case. "long" also maps to IntConverter,
            // and any unknown name, such as "text", falls back to StringConverter.
            switch (type.Trim().ToLower())
            {
                case "long":
                case "int":
                case "integer":
                    return new IntConverter(xElement);

                case "datetime":
                    return new DateTimeConverter(xElement);

                case "double":
                    return new DoubleConverter(xElement);

                case "bool":
                    return new BoolConverter(xElement);

                case "auto":
                    return new AutoConverter(xElement);

                default:
                    return new StringConverter(xElement);
            }
        }
    }
}
