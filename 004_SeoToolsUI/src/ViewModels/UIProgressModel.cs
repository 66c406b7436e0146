using System.Collections.ObjectModel;
using System.Windows.Input;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels.ItemViewModels;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// A progress bar (endless until the first percentage arrives), the current figures and a
    /// stop command; IsStopping is set once stop was asked for.
    /// </summary>
    public class UIProgressModel : ViewModelBase
    {
        private bool _isEndless;
        private double _progress;
        private bool _isStopping;
        private ObservableCollection<UIProgressStatsItem> _stats;

        public UIProgressModel(ICommand stop)
        {
            _StopCommand = stop;
        }

        public ICommand _StopCommand { get; }

        public bool IsEndless { get { return _isEndless; } set { Set(ref _isEndless, value); } }

        /// <summary>Percentage, 0 to 100.</summary>
        public double Progress { get { return _progress; } set { Set(ref _progress, value); } }

        public bool IsStopping { get { return _isStopping; } set { Set(ref _isStopping, value); } }

        public ObservableCollection<UIProgressStatsItem> Stats { get { return _stats; } set { Set(ref _stats, value); } }
    }
}
