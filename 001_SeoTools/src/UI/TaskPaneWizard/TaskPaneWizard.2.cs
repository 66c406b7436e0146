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
using System.Threading;
using System.Threading.Tasks;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace SeoTools.UI.TaskPaneWizard
{
    public abstract class TaskPaneWizard
    {
        #region Abstract Properties

        public abstract string Identifier { get; }

        public abstract string Title { get; }

        public abstract bool RequirePro { get; }

        public abstract bool IsSponsored { get; }

        public abstract string CustomIconId { get; }

        public abstract IEnumerable<TaskPaneWizardView> GetViews();

        #endregion

        #region Public Properties
        public IEnumerable<TaskPaneWizardView> Views { get; private set; }
        public IEnumerable<TaskPaneWizardCommand> SignedInCommands { get; private set; }
        public IEnumerable<TaskPaneWizardCommand> SignedOutCommands { get; private set; }
        public TaskPaneWizardView CurrentView { get; set; }

        public string InitialViewName { get; set; }

        public bool ValuesMode { get; set; }
        public bool FormulaMode { get; set; }
        public bool Dump { get; set; }
        public bool Transpose { get; set; }

        public byte[] LogoBytes { get; protected set; }

        #endregion

        #region Service Login
        public virtual bool IsServiceLogin => false;

        public virtual bool IsAuthenticated => true;

        public virtual string AuthenticatedUsername => "";

        public void Init()
        {
            if (IsServiceLogin)
            {
                SignedOutCommands = GetSignedOutCommands();

                if (IsAuthenticated)
                    DoneLogin();
            }
            else
            {
                DoneLogin();
            }
        }

        public async Task Login(CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                await ServiceLogin(cancellationTokenSource);

                DoneLogin();
            }
            finally
            {
                // The ribbon is refreshed even when login fails or is cancelled.
                SeoToolsUtils.InvalidateRibbon();
            }
        }

        public void Logout()
        {
            ServiceLogout();
        }
        #endregion

        public void Reset()
        {
            foreach (var parameter in Views.SelectMany(v => v.Parameters))
                parameter.Reset();

            ValuesMode = true;
            FormulaMode = false;

            Dump = true;
            Transpose = false;
        }

        protected void DoneLogin()
        {
            // Views and signed-in commands are built only once authentication succeeds.
            if (!IsAuthenticated)
                return;

            SignedInCommands = GetSignedInCommands();

            Views = GetViews();

            SetView(InitialViewName);
        }

        /// <summary>
        /// Login awaits this task, so service-login wizards need to return a real Task from it.
        /// </summary>
        protected virtual Task ServiceLogin(CancellationTokenSource cancellationTokenSource)
        {
            return null;
        }

        protected virtual void ServiceLogout()
        {
        }

        public void SetView(string viewIdentifier)
        {
            if (!IsAuthenticated)
            {
                // Without authentication the pane closes. The current view's identifier is used if
                // there is one, otherwise the requested one.
                TaskPaneNavigator.ClosePane(CurrentView?.Identifier ?? viewIdentifier, true);

                return;
            }

            if (Views == null)
                return;

            // An unknown or null identifier falls back to the first view, so Views must not be
            // empty here.
            CurrentView = Views.FirstOrDefault(v => v.Identifier.Equals(viewIdentifier)) ?? Views.First();

            Reset();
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

            if (string.IsNullOrEmpty(formula)) return;

            object[] parsedParameters;
            bool dump;
            bool transpose;

            try
            {
                parsedParameters = CurrentView.ReadFormula(formula, out dump, out transpose);
            }
            catch (Exception e)
            {
                SeoToolsUtils.Warn("Error reading formula", $"Unable to read formula{Environment.NewLine}= {formula}", e, null, true);

                return;
            }

            if (parsedParameters == null)
                return;

            Queue<object> parametersQueue = null;

            // An empty parse returns without touching state. Reset runs only when there are values
            // to apply.
            if (parsedParameters.Any())
            {
                Reset();

                parametersQueue = new Queue<object>(parsedParameters);
            }
            else
            {
                return;
            }

            foreach (var p in CurrentView.Parameters)
                p.SetValues(p.ReadValues(parametersQueue));

            ValuesMode = false;
            FormulaMode = true;

            Dump = dump;
            Transpose = transpose;
        }

        public void Insert()
        {
            // A missing IsReady counts as ready; only an explicit false blocks insertion.
            if (CurrentView.IsReady?.Invoke() == false)
                return;

            if (ValuesMode)
                InsertValues();
            else
                InsertFormula();
        }

        private void InsertValues()
        {
            try
            {
                var activeCell = SeoToolsFunctions.ExcelApplication.ActiveCell;

                if (activeCell == null)
                {
                    SeoToolsUtils.Warn(Title, "Please select a cell first.", null, null, true);

                    return;
                }

                PageCursor cursor = CurrentView.GetPageCursor != null
                    ? CurrentView.GetPageCursor()
                    : GetPageCursor();

                SeoToolsUtils.ClearCellsByColumsWidth(activeCell, null);

                var rowOffset = 0;

                var values = TaskPaneWizardUtils.PrepareFormulaValues(CurrentView.GetValues());

                if (!ValidateView(values))
                    return;

                var progressController = new UIProgressController<ProgressModel>(async (ct, progress) =>
                {
                    var model = new ProgressModel();

                    while (true)
                    {
                        // The async delegate takes precedence; the synchronous GetResult receives
                        // no cancellation token.
                        var results = CurrentView.GetResultAsync != null
                            ? await CurrentView.GetResultAsync(values, true, cursor, ct)
                            : CurrentView.GetResult.Invoke(values, cursor);

                        var isBatch = cursor != null && cursor.BatchValues != null &&
                                      cursor.BatchValues.Length > 0;

                        // More batches remain while a value follows the current position. With 3
                        // batch values, position 1 gives 3 > 2 (true) and position 2 gives false.
                        // An empty batch result ends the loop only when no later batch is left.
                        var hasMoreBatches = isBatch && cursor.BatchValues.Length > cursor.BatchPosition + 1;

                        if (results != null && results.Length > 0)
                        {
                            var convertedValues = TaskPaneWizardUtils.ToObjectGrid(results, GetValueForExcel, Transpose);
                            var numberFormats = TaskPaneWizardUtils.ToObjectGrid(results, GetNumberFormatForExcel, Transpose);

                            var rowCount = convertedValues.GetUpperBound(0) + 1;

                            await SeoToolsUtils.ExcelAction(() =>
                            {
                                SeoToolsUtils.SetValueFas(activeCell, convertedValues, rowOffset, numberFormats);

                                // The offset advances by the rows just written, so the next page
                                // lands directly below. With Transpose on, the count comes from
                                // the converted grid, not the raw results.
                                rowOffset = rowOffset + rowCount;
                            }).WaitAsync().ConfigureAwait(false);
                        }
                        else if (!hasMoreBatches)
                        {
                            break;
                        }

                        // A null cursor means one fetch only. IncrPage returning false ends
                        // paging.
                        if (cursor == null || !cursor.IncrPage())
                            break;

                        // Cancellation is checked after each page is written and before the next
                        // fetch.
                        ct.ThrowIfCancellationRequested();

                        var progressValue = 0d;

                        model.Item = isBatch ? $"{cursor.BatchPosition + 1}/{cursor.BatchValues.Length}" : "0%";

                        // A batch at position 1 of 4 reports 50. Otherwise, page 3 of 10 reports
                        // 30.
                        progressValue = isBatch
                            ? ((double) (cursor.BatchPosition + 1) / cursor.BatchValues.Length) * 100
                            : (double) cursor.Page / (cursor.Pages ?? 0) * 100;

                        // The total shows only when the page count is known and pages are even,
                        // giving "3/10"; otherwise just "3".
                        model.Page = cursor.BatchWithoutCursor
                            ? "N/A"
                            : $"{cursor.Page}{(cursor.Pages != null && cursor.EvenPages ? $"/{cursor.Pages}" : "")}";

                        model.FetchedRows =
                            (cursor.TotalFetchedRows + cursor.FetchedRows).ToString();

                        model.TotalRows = cursor.AvaliableRows.HasValue
                            ? cursor.AvaliableRows.ToString()
                            : "N/A";

                        progress.Report(new ProgressWithStats<ProgressModel>
                        {
                            Percentage = progressValue,
                            Stats = model
                        });
                    }
                }, Handle);

                progressController.Start();

                activeCell = null;
            }
            catch (Exception ex)
            {
                // Cancellation ends silently; only other failures are reported.
                if (!ex.IsCancelled())
                {
                    SeoToolsUtils.Warn(Title, "An unexpected error occurred while reading the data", ex, null, false);
                }
            }
        }

        protected PageCursor GetPageCursor()
        {
            if (!CurrentView.Paging)
                return null;

            return new PageCursor
            {
                PageSize = CurrentView.PageSize,
                EvenPages = CurrentView.EvenPages
            };
        }

        private object GetValueForExcel(ResultCell cell)
        {
            object value = cell.Value;

            if (value is ExcelError)
                value = ((ExcelError) value).ToComError();

            // Null or empty values are written as an empty string.
            if (value.IsNullOrEmpty())
                value = "";

            return value;
        }
        private object GetNumberFormatForExcel(ResultCell cell)
        {
            if (string.IsNullOrEmpty(cell.NumberFormat))
            {
                // Strings without a format get the text format "@" so Excel keeps them as typed
                // instead of converting them to numbers or dates.
                if (cell.Value is string)
                    return "@";

                return null;
            }

            return cell.NumberFormat;
        }

        private void InsertFormula()
        {
            try
            {
                var values = TaskPaneWizardUtils.PrepareFormulaValues(CurrentView.GetValues());
                
                if (!ValidateView(values))
                    return;

                // Simple-value views never get the dump or transpose flags in their formula.
                var formula = CurrentView.GetFormula(Dump && !CurrentView.SimpleValue, Transpose && !CurrentView.SimpleValue);

                var targetCell = SeoToolsFunctions.ExcelApplication.ActiveCell;

                if (targetCell == null)
                {
                    SeoToolsUtils.Warn(Title, "Please select a cell first.", null, null, true);

                    return;
                }

                SeoToolsUtils.ClearCellsByColumsWidth(targetCell, null);

                // This drops number formats left by an earlier values insert so they don't apply
                // to the formula result.
                targetCell.ClearFormats();

                targetCell.Formula = formula;
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Warn(Title, "An unexpected error occurred while inserting the formula", ex, null, false);
            }
        }

        protected bool ValidateViewFromDebugger()
        {
            var values = TaskPaneWizardUtils.PrepareFormulaValues(CurrentView.GetValues());

            return ValidateView(values);
        }

        protected bool ValidateView(object[] values)
        {
            var errors = new List<ValidationError>();

            int index = 0;

            foreach (var p in CurrentView.Parameters)
            {
                if(p is DateIntervalParameter)
                {
                    // A DateIntervalParameter validates two consecutive values (start and end), so
                    // the index advances by two for it. The values array must therefore hold one
                    // slot per ordinary parameter and two per date interval, in view order.
                    p.ValidateValues(errors, values[index], values[index + 1]);

                    index++;
                }
                else
                {
                    p.ValidateValues(errors, values[index]);
                }

                index++;
            }

            if(errors.Any())
            {
                var title = "Unable to Insert Formula";

                SeoToolsUtils.ShowWarning(String.Join(Environment.NewLine, errors.Select(e => e.ErrorText).ToArray()), title);

                return false;
            }
            else
            {
                return true;
            }
        }

        private Task Handle(Exception ex)
        {
            if (ex != null && !ex.IsCancelled())
            {
                // A view handler returning true suppresses the default warning.
                if (CurrentView.HandleException == null || !CurrentView.HandleException(ex))
                    SeoToolsUtils.Warn(Title, "Error when fetching data", ex.GetInnerMostException(), null, false);
            }

            return Task.CompletedTask;
        }
    }
}
