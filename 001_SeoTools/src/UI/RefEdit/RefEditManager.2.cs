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

        TaskCompletionSource<string> _tsc;
        CancellationTokenRegistration _cancelReg;


        public Task<string> GetRefAsync(string current)
        {
            return GetRefAsync(current, System.Threading.CancellationToken.None);
        }

        public Task<string> GetRefAsync(string current, CancellationToken cancelToken, bool IsMultiLine = false, bool IsAcceptRange = false)
        {
            // Any pending request is cancelled and its registration disposed before a new one
            // starts.
            CancelCurrent();

            // Get what Excel thinks is the user selection. Not for certain that's what we want.
            var rangeSelection = SeoToolsFunctions.ExcelApplication.ActiveWindow.RangeSelection;

            // Get name of what apps thinks is the user selection...
            string rangeAddress;

            var tsc = new TaskCompletionSource<string>();
            _tsc = tsc;

            if (this.ValidateSelection(rangeSelection, IsMultiLine, IsAcceptRange))
            {
                // Relative A1 address with the workbook and sheet included, prefixed with "=",
                // e.g. "=[Book1]Sheet1!B2".
                rangeAddress =
                    "=" +
                    rangeSelection.get_Address(false, false, XlReferenceStyle.xlA1,
                        true, Type.Missing);

                this._cancelReg = cancelToken.Register(this.CancelOperation);
            }
            else
            {
                // On an invalid selection a message has already been shown, and the caller gets
                // back its own address.
                rangeAddress = current;
            }

            // The task is already completed when it is returned, with either the new address or
            // the unchanged current one, or cancelled when the token already was.
            tsc.TrySetResult(rangeAddress);
            return tsc.Task;
        }

        bool ValidateSelection(Range range, bool IsMultiLine, bool IsAcceptRange)
        {
            // More than one column is allowed only with IsAcceptRange.
            if (range.Columns.Count > 1 && !IsAcceptRange)
            {
                this.ShowMessage("You best select a range with duplicate cells", "No Muti Range Allowed");
                return false;
            }

            // Several cells in one column need IsMultiLine or IsAcceptRange.
            if (range.Cells.Count > 1 && !IsMultiLine && !IsAcceptRange)
            {
                this.ShowMessage("You best select a range in a single cell", "Only Single Cell Selection Allowed");
                return false;
            }

            return true;
        }

        void CancelCurrent()
        {
            if (this._tsc != null)
            {
                this._tsc.TrySetCanceled();
                this.ClearTask();
            }
        }

        void ClearTask()
        {
            _tsc = null;
            this._cancelReg.Dispose();
        }

        private void CancelOperation()
        {
            this._tsc.TrySetCanceled();
            this.ClearTask();
        }

        private DialogResult ShowMessage(string message, string caption)
        {
            var mess = MessageBox.Show(message, caption);

            return mess;
        }

    }
}
