using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.ViewModels.ItemViewModels;
using SeoToolsUI.Views;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIProgressController<TProgressStats> : ControllerBase
    {
        private readonly Func<CancellationToken, IProgress<ProgressWithStats<TProgressStats>>, Task> _progressFunc;
        private readonly Func<Exception, Task> _onErrorFunc;
        private readonly Progress<ProgressWithStats<TProgressStats>> _progress;
        private CancellationTokenSource _cancelTokenSource;
        private readonly UIProgressWindow _view;
        private readonly UIProgressModel _model;

        private UIProgressWindow View => _view;
        private UIProgressModel Model => _model;

        public UIProgressController(Func<CancellationToken, IProgress<ProgressWithStats<TProgressStats>>, Task> progressFunc, Func<Exception, Task> onErrorFunc)
        {
            if (progressFunc == null) throw new ArgumentNullException(nameof(progressFunc));
            _progressFunc = (cancelToken, progress) => progressFunc(cancelToken, progress);

            _onErrorFunc = onErrorFunc;
            // Progress<T> posts reports to the thread that built it, so the model is updated on
            // the UI thread.
            _progress = new Progress<ProgressWithStats<TProgressStats>>(stats =>
            {
                // Reports of 0% or less are dropped along with their stats, so the bar stays
                // endless until the first positive report. Values above 100 are clamped, so 130
                // shows as 100.
                if (stats.Percentage > 0)
                {
                    Model.IsEndless = false;
                    Model.Progress = Math.Min(stats.Percentage, 100);
                    Model.Stats = new System.Collections.ObjectModel.ObservableCollection<UIProgressStatsItem>(ToProgressStatsItems(stats.Stats));
                }
            });
            _model = BuildModel();
            _view = new UIProgressWindow(Model);
            // Work starts only once the dialog has loaded, so it is on screen first.
            View.Loaded += CheckCapable;
        }

        public Window GetWindow()
        {
            return View;
        }

        private UIProgressModel BuildModel()
        {
            // Cancel is disabled once stopping, so only the first click cancels.
            return new UIProgressModel(new DelegateCommand(x => CancelCommand(), x => !Model.IsStopping))
            {
                IsEndless = true,
            };
        }

        public void Start()
        {
            Start(CancellationToken.None);
        }

        public void Start(CancellationToken cancelToken)
        {
            // Cancelling the caller's token or the dialog both cancel the work. This must be set
            // before Loaded fires, and ShowDialog blocks until the work ends.
            _cancelTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancelToken);
            WindowFactory.PrepareOwnedWindow(GetWindow()).ShowDialog();
        }

        private async void CheckCapable(object sender, RoutedEventArgs e)
        {
            // Yielding lets the Loaded handler return so the window renders before the work runs.
            await Task.Yield();
            try
            {
                await _progressFunc(_cancelTokenSource.Token, _progress);
            }
            catch (Exception e1)
            {
                // Every exception goes to the error handler, including cancellation. The window
                // closes after success or a handled error.
                await _onErrorFunc(e1);
            }
            View.Close();
        }

        private System.Collections.Generic.IEnumerable<UIProgressStatsItem> ToProgressStatsItems(TProgressStats stats)
        {
            if (stats == null) return new UIProgressStatsItem[0];
            var props = typeof(TProgressStats).GetProperties().AsEnumerable();
            // Properties marked DebugMode are shown only in debug mode.
            if (!SeoToolsSettings.Instance.DebugMode) props = props.Where(x => !x.GetCustomAttributes(typeof(DebugModeAttribute), true).Any());

            return props.Select(prop =>
            {
                var item = new UIProgressStatsItem
                {
                    Label = prop.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true).Cast<System.ComponentModel.DisplayNameAttribute>().Select(x => x.DisplayName).FirstOrDefault() ?? prop.Name,
                    Value = prop.GetValue(stats).ToString()
                };
                return item;
            }).ToArray();
        }

        private void CancelCommand()
        {
            Model.IsStopping = true;
            _cancelTokenSource.Cancel();
        }
    }
}
