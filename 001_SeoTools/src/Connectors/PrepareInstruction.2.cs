using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.Connectors {
  public class PrepareInstruction {
    public string ConnectorId { get; set; }
    public string[] Parameters { get; set; }

    /// <summary>
    /// Returns an empty list, never null, when Prepares is absent. A Prepare without a connector id
    /// throws. Empty pieces between separators are dropped, so no parameters gives an empty array.
    /// </summary>
    public static List<PrepareInstruction> BuildList(XElement xConnector) {
      var xPrepares = xConnector.Element("Prepares");
      var prepareInstructions = new List<PrepareInstruction>();
      if (xPrepares != null) {
        var xPrepareList = xPrepares.Elements("Prepare");
        prepareInstructions.AddRange(xPrepareList.Select(
          (xPrepare) => new PrepareInstruction {
            ConnectorId = xPrepare.AttributeValueOrThrow<string>(LocalizedStrings.ConnectorIdAttribute),
            Parameters = xPrepare.AttributeValueOrDefault<string>(LocalizedStrings.ParametersAttribute, "").Split(new[] { LocalizedStrings.ParameterSeparator }, System.StringSplitOptions.RemoveEmptyEntries)
          }));
      }
      return prepareInstructions;
    }

  }
}
