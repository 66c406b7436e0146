/*
 * Lets a modal dialog obtain a cell reference by closing itself so the worksheet can be used, then
 * reopening. GetRefAsync records the starting reference, creates a pending completion and closes
 * the dialog. Once the dialog's ShowDialog returns, the pending completion tells the loop to run a
 * RefEditHelperController and pass its reference back. The dialog is then shown again, and this
 * repeats until it closes with no request pending. While a helper window is open, another
 * ShowDialog call only brings that window forward and returns false.
 */
using SeoTools.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using static SeoTools.Utils.ExcelTaskUtil;

namespace SeoTools.UI.RefEdit.Modal
{
    public class ModalWindowWithRefEditController : IRefEditManager
    {
        private readonly IModalWindowController _windowController;
        private readonly IRefEditManager _refEditManager;

        private TaskCompletionSource<string> _getRefCompletion;

        private RefEditHelperController _activeRefEdit;

        private string _initialRef;

        public ModalWindowWithRefEditController(IModalWindowController windowController, IRefEditManager refEditManager)
        {
            _windowController = windowController ?? throw new ArgumentNullException(nameof(windowController));
            _refEditManager = refEditManager ?? throw new ArgumentNullException(nameof(refEditManager));
        }

        public async Task<bool?> ShowDialog()
        {
            if (_activeRefEdit != null)
            {
                _activeRefEdit.Activate();
                return false;
            }

            bool? result;
            do
            {
                // The field is reset on every pass, so a dialog closed for any reason other than
                // GetRefAsync ends the loop.
                _getRefCompletion = null;
                result = _windowController.ShowDialog();

                if (_getRefCompletion != null)
                {
                    // The dialog is shown again only after the helper window has produced a
                    // reference and the pending GetRefAsync has been given it.
                    await FixSyncContext(ShowRefEdit());
                }
            } while (_getRefCompletion != null);

            return result;
        }

        public Task<string> GetRefAsync(string current)
        {
            return GetRefAsync(current, CancellationToken.None);
        }

        public async Task<string> GetRefAsync(string current, CancellationToken cancelToken, bool IsMultiLine = false, bool IsAcceptRange = false)
        {
            _initialRef = current;
            _getRefCompletion = new TaskCompletionSource<string>();
            _windowController.Close();
            // This await resumes when ShowRefEdit sets the result, after the dialog has closed and
            // the helper window has finished.
            return await _getRefCompletion.Task;
        }

        private async Task ShowRefEdit()
        {
            _activeRefEdit = new RefEditHelperController(_refEditManager);
            try
            {
                // The helper starts from the reference recorded by GetRefAsync.
                var completion = await FixSyncContext(_activeRefEdit.GetRefAsync(_initialRef));
                _getRefCompletion.SetResult(completion);
            }
            catch (OperationCanceledException)
            {
                // Closing the helper window without selecting keeps the starting reference.
                _getRefCompletion.SetResult(_initialRef);
            }
            finally
            {
                _activeRefEdit.Dispose();
                _activeRefEdit = null;
            }
        }
    }
}
