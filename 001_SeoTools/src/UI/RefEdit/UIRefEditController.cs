/*
 * Shows a selection window whose model holds an address. The task it hands out finishes with that
 * address when the user picks Select, or with null when the window closes any other way. Sheet
 * selection changes write the new selection's relative, external A1 address into the model, and
 * any exception while reading it is swallowed. The string overload seeds the model before handing
 * off to the parameterless overload.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using SeoTools.Properties;
using SeoToolsUI.MVVM;
using SeoToolsUI.RefEdit;

namespace SeoTools.UI.RefEdit
{
    public partial class UIRefEditController : IDisposable
    {
        private UIRefEditModel Model { get; }
        private UIRefEditWindow View { get; }

        private TaskCompletionSource<string> _completion;

        public UIRefEditController()
        {
            Model = new UIRefEditModel
            {
                Select = new DelegateCommand(_ => Select())
            };
            View = new UIRefEditWindow
            {
                DataContext = Model
            };

            View.Closed += ViewOnClosed;
        }

        public void Activate()
        {
            View.Activate();
        }

        public Task<string> SelectRangeAsync(string address)
        {
            Model.Address = address;
            return SelectRangeAsync();
        }

        public Task<string> SelectRangeAsync()
        {
            _completion = new TaskCompletionSource<string>();
            SeoToolsFunctions.ExcelApplication.SheetSelectionChange += OnSheetSelectionChange;
            View.Show();
            return _completion.Task;
        }

        public void Dispose()
        {
            SeoToolsFunctions.ExcelApplication.SheetSelectionChange -= OnSheetSelectionChange;
        }

        private void OnSheetSelectionChange(object sh, Range target)
        {
            try
            {
                Model.Address = target.Address[false, false, XlReferenceStyle.xlA1, true];
            }
            catch
            {
                // Ignored
            }
        }
        
        private void Select()
        {
            // The result is set before closing, so the close handler's TrySetResult(null) has no
            // effect and the chosen address wins.
            _completion.SetResult(Model.Address);
            View.Close();
        }

        /// <summary>
        /// TrySetResult is used because Select may already have completed the task; when the window
        /// is closed without Select, the caller receives null.
        /// </summary>
        private void ViewOnClosed(object sender, EventArgs e)
        {
            Dispose();
            _completion.TrySetResult(null);
        }
    }
}
