/*
 * Connector backed by a built-in worksheet function rather than a web or database call. Its result
 * columns come from the definition's Fields elements, read in Init. Running it calls the method on
 * SeoToolsFunctions whose name equals the connector's Identifier, passing the wizard values plus a
 * cancellation token, and turns the returned two-dimensional array into result cells. Formulas are
 * written and parsed under that same function name.
 */
using SeoTools.UI.TaskPaneWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using SeoTools.Connectors.Resources;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using Tracker = SeoTools.Tracking.Tracker;
using Functions = SeoTools.Connectors.Resources.Functions;

namespace SeoTools.Connectors
{
    public class FunctionConnector : AbstractConnector
    {
        public ResultField[] Fields { get; set; }

        public FunctionConnector(XElement xmlDefinition, Suite suite) : base(xmlDefinition, suite)
        {
        }

        public sealed override void LoadConfig(XElement xmlDefinition)
        {
            base.LoadConfig(xmlDefinition);
        }

        public override void Init()
        {
            // Until Init runs, Fields stays null unless set directly, so GetHeaders returns null
            // before then.
            Fields = XmlDefinition.GetElements("Fields.*").Select(ResultField.Build).ToArray();
            base.Init();
        }

        public override async Task<ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
        {
            // The token is appended as the last argument, so the target's final parameter must
            // take a CancellationToken, and it must return a Task<object> whose result is an
            // object[,], or the casts throw. If no method has that name, GetMethod returns null
            // and the call throws.
            var raw = await (Task<object>) typeof(SeoToolsFunctions).GetMethod(Identifier).Invoke(null, ArrayUtils.Append(values, (object)ct));

            // Tracking runs only after the call completes, so a call that throws is not tracked.
            Tracker.Connector(Identifier, "function", Suite?.IsFromDirectory == true);

            return TaskPaneWizardUtils.ConvertToResultCellArray((object[,])raw);
        }

        public override ResultField[] GetHeaders()
        {
            return Fields;
        }

        public override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
        {
            throw new NotSupportedException("The debugger is not available for function connectors.");
        }

        public override string GetFormula(bool dump, bool transpose, TaskPaneWizardView view)
        {
            return TaskPaneWizardUtils.BuildFormula(Identifier, view.GetValues(), dump, transpose);
        }

        public override object[] ReadFormula(string formula, out bool dump, out bool transpose, TaskPaneWizardView view)
        {
            var types = view.GetValueTypes();
            var oldValues = SeoToolsUtils.ParseFormulaWithDump(formula, Identifier, out dump, out transpose, types);
            // An empty parse result is returned as null rather than as an empty array.
            if (oldValues.Any())
            {
                return oldValues;
            }
            return null;
        }
    }
}
