/*
 * Describes one wizard screen: its identity, help, paging flags, parameters, commands and the
 * callbacks that produce a result or a formula. The constructor sets a default formula writer and
 * reader, both keyed on Identifier and the parameter list. GetValues and GetValueTypes flatten the
 * parameters in the same order, so the values line up with their types position by position. The
 * default callbacks can be replaced through their setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeoTools.UI.TaskPaneWizard.Parameters;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    public class TaskPaneWizardView
    {
        public string Identifier { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// These are public fields, not properties. The constructor gives both an empty list, so
        /// they are only null if a caller assigns null.
        /// </summary>
        public List<IParameter> Parameters;
        public List<TaskPaneWizardCommand> Commands;

        public string Group { get; set; }
        public string HelpText { get; set; }
        public string HelpUrl { get; set; }

        public bool SimpleValue { get; set; }
        public bool Paging { get; set; }
        public int PageSize { get; set; }
        public bool EvenPages { get; set; }

        public GetResultDelegate GetResult { get; set; }
        public GetResultAsyncDelegate GetResultAsync { get; set; }
        public GetFormulaDelegate GetFormula { get; set; }
        public GetPageCursorDelegate GetPageCursor { get; set; }
        public ReadFormulaDelegate ReadFormula { get; set; }
        public HandleExceptionDelegate HandleException { get; set; }
        public IsReadyDelegate IsReady { get; set; }

        public bool RequirePro { get; set; }

        public TaskPaneWizardView()
        {
            // Even paging is on by default, and a wizard must set it to false explicitly to turn
            // it off.
            EvenPages = true;

            Parameters = new List<IParameter>();
            Commands = new List<TaskPaneWizardCommand>();

            // The closure reads Identifier and the parameter values each time it runs, not at
            // construction. Object-initializer settings such as Identifier are therefore in effect
            // by the time a formula is built.
            GetFormula = (dump, transpose) =>
            {
                var values = GetValues();

                return TaskPaneWizardUtils.BuildFormula(
                    Identifier,
                    values,
                    dump,
                    transpose);
            };

            ReadFormula = (string formula, out bool dump, out bool transpose) =>
            {
                // The expected types come from GetValueTypes, so parsing relies on the same
                // parameter order that GetValues uses to write the formula.
                var values = SeoToolsUtils.ParseFormulaWithDump(formula, Identifier, out dump, out transpose, GetValueTypes());

                return values;
            };
        }

        public object[] GetValues()
        {
            // SelectMany lets one parameter contribute several values, or none. The result's
            // length can therefore differ from Parameters.Count.
            var values = Parameters.SelectMany(e => e.GetValues()).ToArray();

            return values;
        }

        public Type[] GetValueTypes()
        {
            var values = Parameters.SelectMany(e => e.GetValueTypes()).ToArray();

            return values;
        }
    }
}
