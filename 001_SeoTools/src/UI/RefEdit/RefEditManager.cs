/*
 * Reads the active Excel window's current selection and returns it as a bracketed reference, in a
 * task that is already complete when it is returned. Only one request is tracked at a time. Each
 * call first cancels the previous completion source and its token registration, then creates new
 * ones. If the selection fails the column or cell-count checks, a message box is shown and the
 * caller's value is returned unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace SeoTools.UI.RefEdit
{
    public class RefEditManager : IRefEditManager
    {
        public static readonly RefEditManager Instance = new RefEditManager();

        private TaskCompletionSource<string> _completion;
        private CancellationTokenRegistration _cancelRegistration;

        public Task<string> GetRefAsync(string current)
        {
            return GetRefAsync(current, CancellationToken.None);
        }

        public Task<string> GetRefAsync(string current, CancellationToken cancelToken, bool IsMultiLine = false, bool IsAcceptRange = false)
        {
            Cancel();
            var selection = SeoToolsFunctions.ExcelApplication.ActiveWindow.RangeSelection;

            var currentValue = current;
            var completion = new TaskCompletionSource<string>();
            _completion = completion;
            _cancelRegistration = cancelToken.Register(() =>
            {
                _completion.TrySetCanceled();
                Cleanup();
            });

            if (IsValidRange(selection, IsMultiLine , IsAcceptRange))
            {
                // The arguments request relative rows and columns in A1 style with the external
                // form, so the workbook and sheet are included, and the result is wrapped in
                // square brackets.
                currentValue = $"[{selection.Address[false, false, XlReferenceStyle.xlA1, true]}]";
            }
            completion.TrySetResult(currentValue);

            return completion.Task;
        }

        /// <summary>
        /// A selection wider than one column passes only with IsAcceptRange. More than one cell
        /// passes with IsMultiLine or IsAcceptRange. For example, A1:A5 with IsMultiLine passes,
        /// while A1:B1 without IsAcceptRange fails.
        /// </summary>
        private bool IsValidRange(Range rng, bool IsMultiLine , bool IsAcceptRange)
        {
            if (rng.Columns.Count > 1 && !IsAcceptRange)
            {
                MessageBox.Show("Select data from a single column", "Range Selection");
                return false;
            }

            if (rng.Cells.Count > 1 && !IsMultiLine && !IsAcceptRange)
            {
                MessageBox.Show("Select data from a single cell", "Range Selection");
                return false;
            }

            return true;
        }
        
        private void Cancel()
        {
            if (_completion != null)
            {
                _completion.TrySetCanceled();
                Cleanup();
            }
        }

        /// <summary>
        /// The registration is disposed so that a later cancellation of the old token cannot reach
        /// a newer request, since its callback reads the _completion field.
        /// </summary>
        private void Cleanup()
        {
            _completion = null;
            _cancelRegistration.Dispose();
        }
    }
}
