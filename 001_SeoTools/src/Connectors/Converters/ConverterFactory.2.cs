/*
 * Turns a converter type name, read by default from an element's Converter attribute, into a new
 * IConverter. The element is handed on to that converter's constructor.
 */
using System;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors.Converters
{
    class ConverterFactory
    {
        public static IConverter Build(XElement xElement)
        {
            // call the other factory method, using Converter="string" as the default type
            return Build(xElement.AttributeValueOrDefault("Converter", "string"), xElement);
        }

        /// <summary>
        /// When only a type is given, the converter is built with a null element.
        /// </summary>
        public static IConverter Build(string type, XElement xElement = null)
        {
            IConverter result;
            // Matching ignores case and surrounding whitespace, so " Int " selects IntConverter; a
            // null type throws at Trim before any case is tried.
            switch (type.Trim().ToLower())
            {
                // "long", "int" and "integer" all map to the same IntConverter.
                case "long":
                case "int":
                case "integer":
                    result = new IntConverter(xElement);
                    break;
                case "datetime":
                    result = new DateTimeConverter(xElement);
                    break;
                case "double":
                    result = new DoubleConverter(xElement);
                    break;
                case "bool":
                    result = new BoolConverter(xElement);
                    break;
                case "auto":
                    result = new AutoConverter(xElement);
                    break;
                case "string":
                    result = new StringConverter(xElement);
                    break;
                default:
                    // use the default string converter
                    result = new StringConverter(xElement);
                    break;
            }

            return result;
        }
    }
}
