using System;
using System.Xml.Linq;

namespace SeoTools.Connectors.Parsers
{
    public class ParserFactory
    {
        public static AbstractParser Build(XElement xElement, AbstractConnector connector)
        {
            // The name is lowercased before every comparison, so each key it is compared with must
            // itself be lowercase or it can never match.
            var elementName = xElement.Name.ToString().ToLower();

            // Checks run in this order and the first match returns.
            if (elementName == Module1.adc<string>(1253371092u))
                return new ComputeParser(xElement, connector);
            if (elementName == Module1.adg<string>(2679469307u))
                return new RegexParser(xElement, connector);
            if (elementName == Module1.adg<string>(160293125u))
                return new XPathParser(xElement, connector);
            if (elementName == Module1.adf<string>(407794543u))
                return new HeaderParser(xElement, connector);
            if (elementName == Module1.adh<string>(855423472u))
                return new JsonPathParser(xElement, connector);
            if (elementName == Module1.adg<string>(2432900662u))
                return new CsvParser(xElement, connector);
            if (elementName == Module1.adh<string>(3439226145u))
                return new ArrayParser(xElement, connector);
            if (elementName == Module1.adh<string>(547352144u))
                return new TableParser(xElement, connector);
            if (elementName == Module1.ade<string>(1254123396u))
                return new TryParser(xElement, connector);

            // Unknown names throw rather than return null; the message carries the element's
            // original name, not the lowercased one.
            throw new ArgumentException(string.Format(Module1.adf<string>(1834290713u), xElement.Name));
        }
    }
}
