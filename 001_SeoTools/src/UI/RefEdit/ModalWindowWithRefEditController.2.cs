using System;
using System.Threading.Tasks;

namespace SeoTools.UI.RefEdit
{
    public class ModalWindowWithRefEditController
    {
        private readonly IModalWindowController _dialogController;
        private TaskCompletionSource<string> tcs;
        private UIRefEditController refEdit;
        private string _currentRangeAddress;

        public ModalWindowWithRefEditController(IModalWindowController dialogController)
        {
            _dialogController = dialogController ?? throw new ArgumentNullException(nameof(dialogController));
        }

        public async Task<bool?> ShowDialog()
        {
            // While a range is being picked, a new call brings the picker forward and returns
            // false.
            if (refEdit != null)
            {
                refEdit.Activate();
                return false;
            }

            bool? result = false;

            // SelectAsync sets tcs and closes the dialog, so ShowDialog returns with tcs set. The
            // range is then picked and the dialog is shown again. The loop ends when the dialog
            // closes without a pick.
            do
            {
                // Cleared before each show so that a plain close ends the loop.
                tcs = null;
                result = this._dialogController.ShowDialog();

                if (tcs == null)
                {
                    break;
                }

                await AddressClick();
            }
            while (tcs != null);

            return result;
        }

        public async Task<string> SelectAsync(string currentAddress)
        {
            tcs = new TaskCompletionSource<string>();
            _currentRangeAddress = currentAddress;
            this._dialogController.Close();

            return await tcs.Task;
        }

        private async Task AddressClick()
        {
            refEdit = new UIRefEditController();
            try
            {
                var result = await refEdit.SelectRangeAsync(_currentRangeAddress);
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            finally
            {
                refEdit.Dispose();
                refEdit = null;
            }
        }
    }
}
