/*
 * A WPF window without a taskbar button, owned by the active Excel window, that shows a status
 * text near the lower-right corner of the screen Excel is on. UpdateDisplayTextAndShow moves onto
 * the window's dispatcher, passes the text to the view model and shows the window if it is hidden.
 * It also arranges, once per Excel window handle, for the window to hide when the application-wide
 * UDF cancellation token fires. The position is recalculated every time the window is activated.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interop;

namespace SeoTools.UI.NotificationPopup
{
    [SuppressMessage("ReSharper", "RedundantNameQualifier")]
    public partial class NotificationPopup : Window
    {
        public NotificationPopup(string displayText)
        {
            InitializeComponent();
            ShowInTaskbar = false;

            DataContext = new NotificationPopupViewModel(displayText, this);
        }

        internal void UpdateDisplayTextAndShow(string displayText)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                ((NotificationPopupViewModel)DataContext).UpdateDisplayText(displayText);
                RegisterWindowHideWithUdfCancellationToken();

                if (Visibility != Visibility.Visible)
                {
                    Show();
                }
            }));
        }

        private void RegisterWindowHideWithUdfCancellationToken()
        {
            // When Add reports that this Excel handle is already in the set, a hide callback
            // exists already, so returning early avoids registering duplicates.
            if (!ExcelStatusBar.CancellationRegistrations.Add(SeoToolsFunctions.ActiveExcelHwnd))
            {
                return;
            }

            // The token callback runs on whatever thread cancels the token, so Hide is posted to
            // the window's dispatcher.
            SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token.Register(() =>
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(Hide)));
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native window handle exists at this point, so this is where the Excel window is
            // attached as the popup's owner.
            WindowInteropHelper = new WindowInteropHelper(this) { Owner = SeoToolsFunctions.ActiveExcelHwnd };
        }

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            // Manual placement makes the Left and Top values below take effect.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Action(() =>
            {
                // The working area is in device pixels and TransformFromDevice converts to WPF
                // units. For example, at 150% scaling M11 is about 0.667, so a right edge of 1920
                // becomes 1280, and a 300-wide window gets Left = 1280 - 300 - 27 = 953.
                var screenBounds = System.Windows.Forms.Screen.FromHandle(SeoToolsFunctions.ActiveExcelHwnd).WorkingArea;
                var source = PresentationSource.FromVisual(this);
                var dpiScaleWidth = 1.0;
                var dpiScaleHeight = 1.0;

                if (source?.CompositionTarget != null)
                {
                    dpiScaleWidth = source.CompositionTarget.TransformFromDevice.M11;
                    dpiScaleHeight = source.CompositionTarget.TransformFromDevice.M22;
                }
                Left = screenBounds.Right * dpiScaleWidth - ActualWidth - 27d;
                Top = screenBounds.Bottom * dpiScaleHeight - ActualHeight - 63d;
            }));
        }

        private System.Windows.Interop.WindowInteropHelper WindowInteropHelper { get; set; }
    }
}
