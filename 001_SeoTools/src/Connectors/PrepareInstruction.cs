/*
 * Reads the Connector entries under a connector definition's Prepare element into instruction
 * objects, one per entry and in document order. It then checks that each instruction's required
 * field is among the connector's result headers. A definition without Prepare yields an empty
 * list. A Connector entry without an Id, or a required field that no header matches, makes the
 * whole build throw, so no partial list is returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public class PrepareInstruction
    {
        public string ConnectorId { get; set; }

        public string RequiredField { get; set; }

        public string[] Parameters { get; set; }

        public bool IgnoreBatches { get; set; }

        public string SkipExpr { get; set; }

        public string SkipEquals { get; set; }

        public static List<PrepareInstruction> BuildList(XElement xConnector, ResultField[] headers)
        {
            var xPrepare = xConnector.Element("Prepare");
            var headerNames = headers.Select(e => e.Identifier).ToList();
            var instructions = new List<PrepareInstruction>();
            if (xPrepare != null)
            {
                var xConnectors = xPrepare.Elements("Connector");
                instructions.AddRange(xConnectors.Select(x => new PrepareInstruction
                {
                    ConnectorId = x.AttributeValueOrThrow<string>("Id"),
                    RequiredField = x.AttributeValueOrDefault("RequiredField", string.Empty),
                    Parameters = x.AttributeValueOrDefault("Parameters", "").Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries),
                    IgnoreBatches = x.AttributeValueOrDefault<bool>("IgnoreBatches"),
                    SkipExpr = x.AttributeValueOrDefault("Skip.Expr", string.Empty),
                    SkipEquals = x.AttributeValueOrDefault("Skip.Equals", string.Empty),
                }));

                foreach (var instruction in instructions)
                {
                    // The match is exact and case-sensitive against header identifiers, and an
                    // empty RequiredField skips the check; it runs only after every entry has been
                    // parsed, so a missing Id is reported first.
                    if (!string.IsNullOrEmpty(instruction.RequiredField) && !headerNames.Contains(instruction.RequiredField))
                    {
                        throw new System.Exception($"Prepare: missing RequiredField {instruction.RequiredField}");
                    }
                }
            }
            return instructions;
        }
    }
}
