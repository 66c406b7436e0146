/*
 * Reads a parser element's Fail.* attributes into a rule built around a wrapped parser. The rule
 * says when that parser's result counts as a failure, what to do then, and how many times and
 * after what delay to retry.
 */
using SeoTools.Connectors.External;
using SeoTools.Utils;
using SeoTools.UI.TaskPaneWizard;
using System;
using static SeoTools.SeoToolsFetcher;
using System.Xml.Linq;

namespace SeoTools.Connectors.Parsers
{
    public class FailParser
    {
        public static FailParser Build(XElement xParser, AbstractConnector connector)
        {
            FailParser failParser = new FailParser()
            {
                Parser = ParserFactory.Build(xParser, connector),
                FailIf = EnumUtils.Parse<FailIfValues>(xParser.AttributeValueOrDefault("Fail.If", "IsNotEmpty")) ?? FailIfValues.IsEmpty,
                FailIfComparedTo = xParser.AttributeValueOrDefault<string>("Fail.ComparedTo"),
                RequestId = xParser.AttributeValueOrDefault<string>("Fail.RequestId"),
                Message = xParser.AttributeValueOrDefault<string>("Fail.Message"),
                RetryTimes = xParser.AttributeValueOrDefault("Fail.RetryTimes", 0),
                RetryAfter = xParser.AttributeValueOrDefault("Fail.RetryAfter", 1000)
            };
            // Without Fail.Action, the text "Message" is parsed. The fallback is SkipAll when the
            // wrapped parser's Tag is "EmptyResult", otherwise Message; a null Tag counts as no
            // match.
            failParser.FailAction = EnumUtils.Parse<FailActionValues>(xParser.AttributeValueOrDefault("Fail.Action", "Message"))
                ?? ((failParser.Parser.Tag?.Equals("EmptyResult") ?? false) ? FailActionValues.SkipAll : FailActionValues.Message);
            return failParser;
        }

        public FailIfValues FailIf { get; set; }
        public string FailIfComparedTo { get; set; }
        public string RequestId { get; set; }
        public FailActionValues FailAction { get; set; }
        public int RetryTimes { get; set; }
        public int RetryAfter { get; set; }
        public string Message { get; set; }
        
        public AbstractParser Parser { get; set; }
    }
}
