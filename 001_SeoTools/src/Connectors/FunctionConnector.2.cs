using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using System.Linq;
using System.Xml.Linq;

namespace SeoTools.Connectors {
  public class FunctionConnector : AbstractConnector {

    public ResultField[] Fields { get; set; }

    public FunctionConnector(XElement xConnector, Suite suite) : base(xConnector, suite) {

    }

    public sealed override void LoadConfig(XElement xmlDefinition) {
      base.LoadConfig(xmlDefinition);
    }

    /// <summary>
    /// Fields stays null until Init runs, and GetHeaders returns it unchanged, so headers depend on
    /// Init having run first.
    /// </summary>
    public override void Init() {
      Fields = XmlDefinition.GetElements("Field").Select(ResultField.Build).ToArray();
      base.Init();
    }

    public override ResultField[] GetHeaders() {
      return Fields;
    }

    public override string GetFormula(bool dump, bool transpose, TaskPaneWizardView view) {
      return TaskPaneWizardUtils.BuildFormula(Identifier, view.GetValues(), dump, transpose);
    }

    /// <summary>
    /// Returns null rather than an empty array when the formula yields no parameters for this
    /// Identifier.
    /// </summary>
    public override object[] ReadFormula(string formula, out bool dump, out bool transpose, TaskPaneWizardView view) {

      var valueTypes = view.GetValueTypes();
      var values = formula.getUdfFormulaParams2(Identifier, out dump, out transpose, valueTypes);
      if (values.Any()) {
        return values;
      }

      return null;

    }

  }
}
