namespace SeoTools.UI.NotificationPopup
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;

    using Screen = System.Windows.Forms.Screen;

    /// <summary>
    /// Interaction logic for NotificationPopup.xaml
    /// </summary>
    public partial class NotificationPopup : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationPopup"/> class.
        /// </summary>
        /// <param name="displayText">
        /// displayText
        /// </param>
        public NotificationPopup(string displayText)
        {
            this.InitializeComponent();
            this.ShowInTaskbar = false;
            this.DataContext = new NotificationPopupViewModel(displayText, this);
        }

        private WindowInteropHelper WindowInteropHelper { get; set; }

        /// <summary>
        /// Shows a new message in the popup.
        /// </summary>
        /// <param name="newDisplayText">
        /// newDisplayText
        /// </param>
        internal void ShowMessage(string newDisplayText)
        {
            // Queued on the popup's dispatcher so callers on any thread can use it. The text is
            // updated before the visibility check, so an already visible popup still shows the new
            // message.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ((NotificationPopupViewModel)this.DataContext).UpdateDisplayText(newDisplayText);
                this.GotFocus();
                if (this.Visibility == Visibility.Visible)
                {
                    return;
                }

                // Show is reached only when the popup is hidden.
                this.Show();
            }));
        }

        /// <summary>
        /// Registers hiding of the popup on cancellation, once per Excel window.
        /// </summary>
        private void GotFocus()
        {
            // Add returns false for a handle already present, so the hide-on-cancel callback is
            // registered once per Excel window, not once per message.
            if (!PopupManager.knownWindows.Add(SeoToolsFunctions.ActiveExcelHwnd))
            {
                return;
            }

            var cancellationToken = SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token;
            // A token that is already cancelled runs the callback at once. The callback may run on
            // the cancelling thread, which is why HideWindow dispatches.
            cancellationToken.Register(this.HideWindow);
        }

        /// <inheritdoc/>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var windowInteropHelper = new WindowInteropHelper(this);
            // The owner is the Excel window active when the handle is created. Switching Excel
            // windows later does not change it.
            windowInteropHelper.Owner = SeoToolsFunctions.ActiveExcelHwnd;

            this.WindowInteropHelper = windowInteropHelper;
        }

        /// <inheritdoc/>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // Deferred through the dispatcher so placement runs after the current activation,
            // using the popup's ActualWidth and ActualHeight.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.SetCurrentScreen));
        }

        private void HideWindow()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.Hide));
        }

        private void SetCurrentScreen()
        {
            var currentScreen = Screen.FromHandle(SeoToolsFunctions.ActiveExcelHwnd);
            // WorkingArea excludes the taskbar and is in device pixels.
            var screenResolution = currentScreen.WorkingArea;

            var source = PresentationSource.FromVisual(this);

            var dpiScaleX = 1d;
            var dpiScaleY = 1d;

            // Without a presentation source the scale stays 1, and device pixels are used as-is.
            if (source != null && source.CompositionTarget != null)
            {
                var transformFromDevice = source.CompositionTarget.TransformFromDevice;

                dpiScaleX = transformFromDevice.M11;
                dpiScaleY = transformFromDevice.M22;
            }

            // Example: at 150% scaling M11 is about 0.667, so a right edge of 2880 px becomes
            // 1920. A 300-wide popup then gets Left = 1920 - 300 - 25 = 1595.
            this.Left = (screenResolution.Right * dpiScaleX) - this.ActualWidth - 25;
            this.Top = (screenResolution.Bottom * dpiScaleY) - this.ActualHeight - 25;
        }
    }
}
