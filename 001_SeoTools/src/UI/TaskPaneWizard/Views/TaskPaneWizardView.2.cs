using System;
using System.Collections.Generic;
using System.Linq;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// One page of a wizard. Its parameter list defines the value positions used by result
    /// delegates and formulas.
    /// </summary>
    public class TaskPaneWizardView
    {
        public string Identifier { get; set; }

        public string Title { get; set; }

        public string Group { get; set; }

        public string HelpText { get; set; }

        public string HelpUrl { get; set; }

        public bool SimpleValue { get; set; }

        public bool Paging { get; set; } = false;

        public int PageSize { get; set; }

        public bool EvenPages { get; set; } = true;

        public List<IParameter> Parameters;

        public List<TaskPaneWizardCommand> Commands;

        public GetResultDelegate GetResult { get; set; } = null;

        public GetResultAsyncDelegate GetResultAsync { get; set; } = null;

        public GetFormulaDelegate GetFormula { get; set; }

        public GetPageCursorDelegate GetPageCursor { get; set; } = null;

        public ReadFormulaDelegate ReadFormula { get; set; }

        public HandleExceptionDelegate HandleException { get; set; } = null;

        public IsReadyDelegate IsReady { get; set; } = null;

        public bool RequirePro { get; set; } = false;

        /// <summary>
        /// Flattens every parameter's values in list order. Result delegates and BuildFormula index
        /// into this array.
        /// </summary>
        public object[] GetValues()
        {
            return Parameters.SelectMany(parameter => parameter.GetValues()).ToArray();
        }

        public TaskPaneWizardView()
        {
            Parameters = new List<IParameter>();
            Commands = new List<TaskPaneWizardCommand>();

            // The lambdas read Identifier when they run, not here. So an Identifier set later in
            // an object initializer is the one used.
            GetFormula = (inline, pre) => TaskPaneWizardUtils.BuildFormula(Identifier, GetValues(), inline, pre);
            ReadFormula = (string formula, out bool inline, out bool pre) => SeoToolsUtils.ReadFormula(formula, Identifier, out inline, out pre, GetValueTypes());
        }

        /// <summary>
        /// Must produce types in the same order as GetValues, because ReadFormula uses them to
        /// parse values back.
        /// </summary>
        public Type[] GetValueTypes()
        {
            return Parameters.SelectMany(parameter => parameter.GetValueTypes()).ToArray();
        }
    }
}
