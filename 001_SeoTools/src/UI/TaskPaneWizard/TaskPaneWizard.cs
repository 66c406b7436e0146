/*
 * Drives a data-source wizard from sign-in to writing results into the active Excel cell. Init or
 * Login builds the commands and views through DoneLogin. SetView then picks the current view and
 * calls Reset to restore the parameter and mode defaults. Insert validates the view's parameter
 * values and then takes one of two paths. In values mode it fetches pages through a PageCursor and
 * writes each page below the last, reporting progress; in formula mode it writes one formula built
 * by the view. ReadFromCurrentCellFormula goes the other way, filling the parameters from an
 * existing formula.
 */
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Date;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.UI.TaskPaneWizard
{
    public abstract class TaskPaneWizard
    {
        public abstract string Identifier { get; }
        public abstract string Title { get; }
        public abstract bool RequirePro { get; }
        /// <summary>
        /// Views stays null until DoneLogin succeeds, so Reset and SetView depend on a completed
        /// login.
        /// </summary>
        public IEnumerable<TaskPaneWizardView> Views { get; private set; }
        public IEnumerable<TaskPaneWizardCommand> SignedInCommands { get; private set; }
        public IEnumerable<TaskPaneWizardCommand> SignedOutCommands { get; private set; }
        public TaskPaneWizardView CurrentView { get; set; }
        public string InitialViewName { get; set; }
        /// <summary>
        /// ValuesMode picks the Insert path: true pages values into cells, false writes a formula.
        /// Reset sets it to true.
        /// </summary>
        public bool ValuesMode { get; set; }
        public bool FormulaMode { get; set; }
        public bool Dump { get; set; }
        public bool Transpose { get; set; }
        public byte[] LogoBytes { get; protected set; }
        public abstract bool IsSponsored { get; }
        public abstract string CustomIconId { get; }
        public abstract IEnumerable<TaskPaneWizardView> GetViews();

        public virtual bool IsServiceLogin { get { return false; } }
        public virtual bool IsAuthenticated { get { return true; } }
        public virtual string AuthenticatedUsername { get { return ""; } }

        public void Init()
        {
            // Signed-out commands are built only for wizards that need a service login, and before
            // the authentication check, so they exist even while signed out.
            if (IsServiceLogin)
            {
                SignedOutCommands = GetSignedOutCommands();
            }

            // Views are built right away when no login is needed or a session is already
            // authenticated; otherwise they wait for Login.
            if (!IsServiceLogin || IsAuthenticated)
            {
                DoneLogin();
            }
        }

        public async Task Login(CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                // DoneLogin runs only if ServiceLogin completes without throwing.
                await ServiceLogin(cancellationTokenSource);
                DoneLogin();
            }
            finally
            {
                // The status bar is cleared in finally, so it also happens when the login fails or
                // is cancelled.
                SeoToolsUtils.ClearStatusBar();
            }
        }

        public void Logout()
        {
            ServiceLogout();
        }

        public void Reset()
        {
            // Parameters of every view are reset, not just the current one, so switching views
            // never shows stale input.
            foreach (var parameter in Views.SelectMany(view => view.Parameters))
            {
                parameter.Reset();
            }

            ValuesMode = true;
            FormulaMode = false;
            Dump = true;
            Transpose = false;
        }

        protected void DoneLogin()
        {
            // DoneLogin leaves commands and views untouched when the login did not authenticate.
            if (!IsAuthenticated)
            {
                return;
            }

            SignedInCommands = GetSignedInCommands();
            Views = GetViews();
            // SetView comes last because it reads the Views just built.
            SetView(InitialViewName);
        }

        protected virtual Task ServiceLogin(CancellationTokenSource cancellationTokenSource)
        {
            return null;
        }

        protected virtual void ServiceLogout()
        {

        }

        public void SetView(string viewIdentifier)
        {
            if (IsAuthenticated)
            {
                if (Views == null)
                {
                    return;
                }

                // An unknown or null identifier matches no view and falls back to the first view.
                // First throws if GetViews returned nothing.
                CurrentView = Views.FirstOrDefault(view => view.Identifier.Equals(viewIdentifier))
                            ?? Views.First();
                Reset();
            }
            else
            {
                // When not authenticated, the pane is closed by the current view's identifier, or
                // by the requested one if no view was set yet.
                ActiveTaskPaneViews.RemoveTaskPaneViewByViewIdentifier(CurrentView?.Identifier ?? viewIdentifier, true);
            }
        }

        protected virtual IEnumerable<TaskPaneWizardCommand> GetSignedOutCommands()
        {
            return Enumerable.Empty<TaskPaneWizardCommand>();
        }

        protected virtual IEnumerable<TaskPaneWizardCommand> GetSignedInCommands()
        {
            return Enumerable.Empty<TaskPaneWizardCommand>();
        }

        public void ReadFromCurrentCellFormula()
        {
            var formula = ExcelUtils.GetCurrentCellFormula();
            if (string.IsNullOrEmpty(formula))
            {
                return;
            }

            object[] args;
            bool dump;
            bool transpose;
            try
            {
                args = CurrentView.ReadFormula(formula, out dump, out transpose);
            }
            catch (Exception exception)
            {
                SeoToolsUtils.Error("Failed", $"Failed to read formula '{formula}'.", exception, null, true);
                return;
            }

            // A formula that parses to no arguments leaves the wizard's state untouched.
            if (args == null || !args.Any())
            {
                return;
            }

            // Reset runs first so any parameter the formula does not fill keeps its default.
            Reset();
            // All parameters share one queue and take their arguments in order. Each parameter's
            // ReadValues dequeues as many as it needs, so parameter order must match the formula's
            // argument order.
            var queue = new Queue<object>(args);
            foreach (var parameter in CurrentView.Parameters)
            {
                parameter.SetValues(parameter.ReadValues(queue));
            }
            // A formula was read, so the wizard switches to formula mode and takes dump and
            // transpose from that formula.
            ValuesMode = false;
            FormulaMode = true;
            Dump = dump;
            Transpose = transpose;
        }

        public void Insert()
        {
            // A null IsReady gives null, which is not equal to false, so views without a readiness
            // check always proceed.
            if (CurrentView.IsReady?.Invoke() == false)
            {
                return;
            }

            if (ValuesMode)
            {
                InsertValues();
            }
            else
            {
                InsertForumla();
            }
        }

        private void InsertValues()
        {
            try
            {
                Range xlCurrentCell = SeoToolsFunctions.ExcelApplication.ActiveCell;
                if (xlCurrentCell == null)
                {
                    SeoToolsUtils.Error(Title, "Select a cell.", null, null, true);
                    return;
                }

                // A view's own cursor factory takes precedence; otherwise the default cursor is
                // null for non-paging views, which makes the loop fetch once.
                var cursor = CurrentView.GetPageCursor != null
                    ? CurrentView.GetPageCursor()
                    : GetPageCursor();

                SeoToolsUtils.ClearPreviousDump(xlCurrentCell, null);
                var row = 0;
                var values = TaskPaneWizardUtils.EvalFormulaParameters(CurrentView.GetValues());

                // Validation happens before the progress controller starts, so invalid input never
                // begins a fetch.
                if (!ValidateView(values))
                {
                    return;
                }

                var progressController = new UIProgressController<ProgressModel>(async (cancelToken, progress) =>
                {
                    var progressModel = new ProgressModel();

                    while (true)
                    {
                        // get page
                        ResultCell[,] result;
                        if (CurrentView.GetResultAsync != null)
                        {
                            result = await CurrentView.GetResultAsync(values, true, cursor, cancelToken);
                        }
                        else
                        {
                            result = CurrentView.GetResult(values, cursor);
                        }

                        // batchingNext is true while more batch values remain after the current
                        // one. For example, 3 batch values at position 1 gives batchingNext
                        // because 3 > 2.
                        var batching = cursor != null && cursor.BatchValues != null && cursor.BatchValues.Length > 0;
                        var batchingNext = batching && cursor.BatchValues.Length > cursor.BatchPosition + 1;

                        // insert page
                        if (result != null && result.Length > 0)
                        {
                            var resultValues = TaskPaneWizardUtils.ConvertToObjectArray(result, SelectValue, Transpose);
                            var resultNumberFormats = TaskPaneWizardUtils.ConvertToObjectArray(result, SelectNumberFormat, Transpose);
                            var rRows = resultValues.GetUpperBound(0) + 1;

                            await SeoToolsUtils.WaitableRunOnMainThread(() =>
                            {
                                // Excel is written on the main thread. row is the offset below the
                                // start cell and advances by the rows just written, so each page
                                // lands under the previous one.
                                SeoToolsUtils.InsertValues(xlCurrentCell, resultValues, row, resultNumberFormats);
                                row += rRows;
                            }).WaitAsync().ConfigureAwait(false);
                        }
                        else if (!batchingNext)
                        {
                            break;
                        }

                        // increment and exit if necessary
                        if (cursor == null || !cursor.IncrPage())
                        {
                            break;
                        }

                        // update progress
                        cancelToken.ThrowIfCancellationRequested();
                        var progressPercentage = 0.0;
                        progressModel.Item = batching ? $"{cursor.BatchPosition + 1} of {cursor.BatchValues.Length}" : "1";

                        if (batching)
                        {
                            // Batch progress counts finished batch values: position 1 of 4 gives
                            // (1 + 1) / 4 * 100 = 50.
                            progressPercentage = (cursor.BatchPosition + 1) / (double)(cursor.BatchValues.Length) * 100;
                        }
                        else
                        {
                            // Page progress is Page / Pages: page 2 of 5 gives 40.
                            progressPercentage = (cursor.Page) / (double)(cursor.Pages.GetValueOrDefault()) * 100;
                        }

                        progressModel.Page = cursor.BatchWithoutCursor
                            ? $"-"
                            : $"{cursor.Page + 1} of {(cursor.Pages == null || !cursor.EvenPages ? "?" : cursor.Pages.ToString())}";
                        progressModel.FetchedRows = (cursor.TotalFetchedRows + cursor.FetchedRows).ToString();
                        progressModel.TotalRows = cursor.AvaliableRows == null ? "?" : cursor.AvaliableRows.ToString();

                        progress.Report(new ProgressWithStats<ProgressModel>()
                        {
                            Percentage = progressPercentage,
                            Stats = progressModel
                        });
                    }
                }, (exception) =>
                {
                    // Cancellation is not an error. The view's HandleException gets the first
                    // chance, and a true result suppresses the generic error dialog.
                    if (exception != null && !exception.IsCancelled())
                    {
                        if (CurrentView.HandleException == null || !CurrentView.HandleException(exception))
                        {
                            SeoToolsUtils.Error(Title, "Insert values failed.", exception.GetInnerMostException(), null, false);
                        }
                    }

                    return Task.CompletedTask;
                });

                progressController.Start();

                xlCurrentCell = null;
            }
            catch (Exception e)
            {
                // Catches failures that happen while setting up the run, before the progress
                // controller takes over.
                if (!e.IsCancelled())
                {
                    SeoToolsUtils.Error(Title, "Insert values failed.", e, null, false);
                }
            }
        }

        protected PageCursor GetPageCursor()
        {
            // A null cursor tells InsertValues to fetch a single page.
            if (!CurrentView.Paging)
            {
                return null;
            }

            return new PageCursor()
            {
                PageSize = CurrentView.PageSize,
                EvenPages = CurrentView.EvenPages
            };
        }

        private object SelectValue(ResultCell cell)
        {
            var value = cell.Value;
            if (value is ExcelError err)
            {
                // ExcelError values are turned into COM error values so the cell shows a real
                // Excel error.
                value = err.ToComError();
            }
            else if (value.IsNullOrEmpty())
            {
                // Null or empty values become an empty string, so the matching cell is written
                // blank.
                value = "";
            }

            return value;
        }

        private object SelectNumberFormat(ResultCell cell)
        {
            // Strings without a number format get the text format "@" so Excel keeps them as text
            // instead of converting them.
            if (string.IsNullOrEmpty(cell.NumberFormat) && cell.Value is string)
            {
                return "@";
            }
            if (string.IsNullOrEmpty(cell.NumberFormat))
            {
                // Null means no number format is applied to that cell.
                return null;
            }

            return cell.NumberFormat;
        }

        private void InsertForumla()
        {
            try
            {
                var values = TaskPaneWizardUtils.EvalFormulaParameters(CurrentView.GetValues());
                if (!ValidateView(values))
                {
                    return;
                }

                // Simple-value views never get dump or transpose, whatever the toggles say.
                var formula = CurrentView.GetFormula(
                    Dump && !CurrentView.SimpleValue,
                    Transpose && !CurrentView.SimpleValue);
                var xlCell = SeoToolsFunctions.ExcelApplication.ActiveCell;

                if (xlCell != null)
                {
                    SeoToolsUtils.ClearPreviousDump(xlCell, null);
                    // Formats are cleared so number formats from an earlier values insert do not
                    // apply to the formula's result.
                    xlCell.ClearFormats();
                    xlCell.Formula = formula;
                }
                else
                {
                    SeoToolsUtils.Error(Title, "Select a cell.", null, null, true);
                }
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Error(Title, "Insert formula failed.", ex, null, false);
            }
        }

        protected bool ValidateViewFromDebugger()
        {
            var values = TaskPaneWizardUtils.EvalFormulaParameters(CurrentView.GetValues());
            return ValidateView(values);
        }

        /// <summary>
        /// Every parameter is validated and all errors are collected, then shown together in one
        /// alert, one message per line.
        /// </summary>
        protected bool ValidateView(object[] values)
        {
            var errors = new List<ValidationError>();
            // j walks the values array, which has one entry per parameter except
            // DateIntervalParameter, which has two. For parameters [text, date interval, number],
            // j reads 0, then 1 and 2, then 3.
            var j = 0;
            foreach (var parameter in CurrentView.Parameters)
            {
                // parameters consumes one argument except of DateIntervalParameter which consumes two
                if (parameter is DateIntervalParameter)
                {
                    parameter.ValidateValues(errors, new[] { values[j], values[j + 1] });
                    j++;
                }
                else
                {
                    parameter.ValidateValues(errors, new[] { values[j] });
                }

                j++;
            }

            if (errors.Any())
            {
                var title = "Invalid inputs";
                SeoToolsUtils.Alert(String.Join(Environment.NewLine, errors.Select(e => e.ErrorText).ToArray()), title);

                return false;
            }

            return true;
        }
    }
}
