/*
 * Shows the selection window modelessly and keeps asking the injected IRefEditManager for a
 * reference while it is open. Each answer is written into the model and used to start the next
 * request. Select completes the caller's task with the model's address, and closing the window
 * cancels the task. Every GetRefAsync call creates its own CancellationTokenSource, and its token
 * goes to the manager; Dispose cancels it, which ends the outstanding manager request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.RefEdit;
using static SeoTools.Utils.ExcelTaskUtil;

namespace SeoTools.UI.RefEdit.Modal
{
    public class RefEditHelperController : IDisposable
    {
        private readonly IRefEditManager _refEditManager;

        private TaskCompletionSource<string> _completion;
        private CancellationTokenSource _refEditCancel;

        private UIRefEditModel Model { get; }
        private UIRefEditWindow View { get; }

        public RefEditHelperController(IRefEditManager refEditManager)
        {
            _refEditManager = refEditManager ?? throw new ArgumentNullException(nameof(refEditManager));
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

        public Task<string> GetRefAsync(string current = null)
        {
            Model.Address = current;

            // The completion and the cancellation source are created before the window is shown,
            // because Select, the close handler and the manager request all use them.
            _completion = new TaskCompletionSource<string>();
            _refEditCancel = new CancellationTokenSource();
            // Show rather than ShowDialog leaves the worksheet usable while the window is open.
            View.Show();

            StartRefEdit(current);
            return _completion.Task;
        }

        private void StartRefEdit(string current = null)
        {
            // Each finished manager request writes its result into the model and immediately
            // starts another request seeded with that address, so the model follows the user's
            // selection until the token is cancelled.
            FixSyncContext(_refEditManager.GetRefAsync(current, _refEditCancel.Token)).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                {
                    Model.Address = t.Result;
                    StartRefEdit(Model.Address);
                }
                else if (t.IsFaulted)
                {
                    _completion.SetException(t.Exception.InnerException);
                    View.Close();
                }
                else if (t.IsCanceled)
                {
                    View.Close();
                }
            });
        }

        /// <summary>
        /// The address shown in the model becomes the caller's result, then closing the window runs
        /// the close handler.
        /// </summary>
        private void Select()
        {
            _completion.SetResult(Model.Address);
            View.Close();
        }

        private void ViewOnClosed(object sender, EventArgs e)
        {
            // TrySetCanceled does nothing if Select already set a result; otherwise the caller's
            // task ends as cancelled.
            _completion.TrySetCanceled();
            Dispose();
        }

        /// <summary>
        /// Cancelling before disposing stops the outstanding manager request from starting another
        /// round.
        /// </summary>
        public void Dispose()
        {
            if (_refEditCancel == null) return;
            _refEditCancel.Cancel();
            _refEditCancel.Dispose();
            _refEditCancel = null;
            _completion = null;
        }
        }
}
