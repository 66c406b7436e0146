/*
 * Lets a modal dialog hand off to an on-sheet range picker and then come back. ShowDialog shows
 * the window in a loop; when code in the dialog calls SelectAsync, the window is closed with a
 * pending completion, ShowDialog runs the RefEdit picker, hands the chosen range to the awaiting
 * SelectAsync caller and shows the dialog again. The loop ends on a close with no pending
 * selection, and that close's result is returned.
 */
using System;
using System.Threading.Tasks;
using SeoTools.Utils;
using SeoToolsUI.RefEdit;

namespace SeoTools.UI.RefEdit
{
    public class ModalWindowWithRefEditController
    {
        private readonly IModalWindowController _windowController;

        /// <summary>
        /// Non-null only when the window was closed by SelectAsync; it tells the loop to run the
        /// picker and reopen the dialog.
        /// </summary>
        private TaskCompletionSource<string> _selectRangeCompletion;
        private UIRefEditController _activeRefEdit;

        private string _initialAddress;

        public ModalWindowWithRefEditController(IModalWindowController windowController)
        {
            _windowController = windowController ?? throw new ArgumentNullException(nameof(windowController));
        }

        public async Task<bool?> ShowDialog()
        {
            // While the picker is open, another call brings the picker forward and returns false
            // instead of opening a second dialog.
            if(_activeRefEdit != null)
            {
                _activeRefEdit.Activate();
                return false;
            }

            bool? result;
            do
            {
                // Cleared before each showing so that an ordinary close ends the loop.
                _selectRangeCompletion = null;
                result = _windowController.ShowDialog();
                if (_selectRangeCompletion != null)
                    await ShowRefEdit().FixSyncContext();
            } while (_selectRangeCompletion != null);

            return result;
        }

        public async Task<string> SelectAsync(string currentAddress)
        {
            _initialAddress = currentAddress;
            _selectRangeCompletion = new TaskCompletionSource<string>();
            // Closing the window returns control to the loop in ShowDialog, which then opens the
            // picker with _initialAddress.
            _windowController.Close();
            return await _selectRangeCompletion.Task;
        }

        private async Task ShowRefEdit()
        {
            _activeRefEdit = new UIRefEditController();
            try
            {
                var range = await _activeRefEdit.SelectRangeAsync(_initialAddress).FixSyncContext();
                // Completing the task resumes the SelectAsync caller with the chosen range.
                _selectRangeCompletion.SetResult(range);
            }
            catch (Exception ex)
            {
                // A cancelled or failed picker is handed to the SelectAsync caller and the dialog is shown again.
                _selectRangeCompletion.TrySetException(ex);
            }
            finally
            {
                // Runs even when the picker fails, so _activeRefEdit never stays set and later
                // ShowDialog calls are not sent down the activate path.
                _activeRefEdit.Dispose();
                _activeRefEdit = null;
            }
        }
    }
}
