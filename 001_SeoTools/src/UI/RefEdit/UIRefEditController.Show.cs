/*
 * The showing part of UIRefEditController: SelectRangeAsync opens the selection window beside the
 * sheet and follows Excel's selection until the window closes; Dispose stops following it.
 */
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;

namespace SeoTools.UI.RefEdit
{
    public partial class UIRefEditController
    {
        private Application _application;

        public Task<string> SelectRangeAsync()
        {
            _completion = new TaskCompletionSource<string>();
            _application = SeoToolsFunctions.ExcelApplication;
            _application.SheetSelectionChange += OnSheetSelectionChange;
            View.Show();
            return _completion.Task;
        }

        public void Dispose()
        {
            if (_application != null)
            {
                _application.SheetSelectionChange -= OnSheetSelectionChange;
                _application = null;
            }
        }
    }
}
