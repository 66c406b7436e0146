/*
 * Maps a parser element's XML tag name, without regard to case, to the parser class that reads it.
 * The element and its connector go to the constructor, so each parser loads its own settings. An
 * unknown name raises ArgumentException.
 */
using System;
using System.Xml.Linq;

namespace SeoTools.Connectors.Parsers
{
    public class ParserFactory
    {
        public static AbstractParser Build(XElement xElement, AbstractConnector connector)
        {
            // The full XName is lowered, so <JsonPath> matches, while a namespaced element
            // includes its namespace and reaches the default branch.
            switch (xElement.Name.ToString().ToLower())
            {
                case "regex":
                    return new RegexParser(xElement, connector);
                case "xpath":
                    return new XPathParser(xElement, connector);
                case "jsonpath":
                    return new JsonPathParser(xElement, connector);
				case "try":
                    return new TryParser(xElement, connector);
				case "compute":
                    return new ComputeParser(xElement, connector);
				case "table":
                    return new TableParser(xElement, connector);
                case "csv":
                    return new CsvParser(xElement, connector);
                case "header":
                    return new HeaderParser(xElement, connector);
                case "array":
                    return new ArrayParser(xElement, connector);
                default:
                    throw new ArgumentException($"Invalid parser '{xElement.Name}'.");
            }
        }
    }
}
