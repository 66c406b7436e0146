using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using SeoTools.UI.NotificationPopup;

internal class PopupManager
{
  private static readonly Random random = new Random();
  private static readonly object syncRoot = new object();
  private static bool sessionActive;
  private static string currentUrl;
  private static readonly Dictionary<IntPtr, NotificationPopup> popups = new Dictionary<IntPtr, NotificationPopup>();
  internal static readonly HashSet<IntPtr> knownWindows = new HashSet<IntPtr>();
  internal static readonly HashSet<IntPtr> activeWindows = new HashSet<IntPtr>();

  private static void ShowPopup(string url)
  {
    if (!SeoTools.SeoToolsSettings.Instance.GlobalHttpSettings.ShowStatusbar)
      return;
    string s = string.Format(Module1.adg<string>(4287036993U), (object) SeoTools.UrlProcessingMonitor.Count, (object) url);
    lock (syncRoot)
    {
      if (popups.ContainsKey(SeoTools.SeoToolsFunctions.ActiveExcelHwnd) && popups[SeoTools.SeoToolsFunctions.ActiveExcelHwnd] != null)
      {
        popups[SeoTools.SeoToolsFunctions.ActiveExcelHwnd].ShowMessage(s);
        return;
      }
      // WPF windows need an STA thread with their own dispatcher. IsBackground lets the process
      // exit while that dispatcher is still running.
      Thread thread = new Thread((ThreadStart) (() => RunPopupThread(s)));
      thread.SetApartmentState(ApartmentState.STA);
      thread.IsBackground = true;
      thread.Start();
    }
  }

  private static void RunPopupThread(string messageText)
  {
    lock (syncRoot)
    {
      // Checked again because another caller may have created a popup after ShowPopup released the
      // lock.
      if (popups.ContainsKey(SeoTools.SeoToolsFunctions.ActiveExcelHwnd) && popups[SeoTools.SeoToolsFunctions.ActiveExcelHwnd] != null)
      {
        popups[SeoTools.SeoToolsFunctions.ActiveExcelHwnd].ShowMessage(messageText);
        return;
      }
      NotificationPopup notificationPopup = new NotificationPopup(messageText);
      popups.Add(SeoTools.SeoToolsFunctions.ActiveExcelHwnd, notificationPopup);
      notificationPopup.ShowMessage(messageText);
    }
    // Keeps this STA thread pumping messages so the popup stays responsive. It blocks, so it must
    // stay outside the lock.
    Dispatcher.Run();
  }

  internal static void CloseInactivePopups()
  {
    // Popups are hidden but stay in the dictionary for reuse.
    using (IEnumerator<IntPtr> enumerator = popups.Keys.Where<IntPtr>((Func<IntPtr, bool>) (hwnd => hwnd != SeoTools.SeoToolsFunctions.ActiveExcelHwnd)).GetEnumerator())
    {
      while (enumerator.MoveNext())
        PopupManager.HidePopup(enumerator.Current);
    }
  }

  private static void HidePopup(IntPtr windowHandle)
  {
    if (windowHandle == IntPtr.Zero || !popups.ContainsKey(windowHandle))
      return;
    NotificationPopup notificationPopup = popups[windowHandle];
    if (notificationPopup == null)
      return;
    // Hide must run on the thread that owns the popup.
    notificationPopup.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) (() =>
    {
      if (!popups.ContainsKey(windowHandle))
        return;
      NotificationPopup current = popups[windowHandle];
      if (current == null)
        return;
      current.Hide();
    }));
  }

  internal static void BeginPopupSession(string url)
  {
    lock (syncRoot)
    {
      PopupManager.activeWindows.Add(SeoTools.SeoToolsFunctions.ActiveExcelHwnd);
      // A repeated begin only marks the window as active, so one session has one update loop.
      if (PopupManager.sessionActive)
        return;
      PopupManager.ShowPopup(url);
      PopupManager.sessionActive = true;
      PopupManager.StartUpdateLoop();
      PopupManager.currentUrl = url;
    }
  }

  internal static void EndPopupSession(string url)
  {
    lock (syncRoot)
    {
      // Only the address that started the session can end it. Other calls are ignored.
      if (!PopupManager.sessionActive || url != PopupManager.currentUrl)
        return;
      PopupManager.popups.TryGetValue(SeoTools.SeoToolsFunctions.ActiveExcelHwnd, out NotificationPopup notificationPopup);
      if (notificationPopup != null)
        notificationPopup.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) PopupManager.UpdateDisplay);
      PopupManager.sessionActive = false;
      PopupManager.currentUrl = (string) null;
      PopupManager.activeWindows.Remove(SeoTools.SeoToolsFunctions.ActiveExcelHwnd);
    }
  }

  private static void UpdateDisplay()
  {
    NotificationPopup notificationPopup = PopupManager.popups[SeoTools.SeoToolsFunctions.ActiveExcelHwnd];
    object dataContext = notificationPopup == null ? (object) null : ((FrameworkElement) notificationPopup).DataContext;
    ((NotificationPopupViewModel) dataContext).UpdateDisplayText((string) null);
  }

  private static void StartUpdateLoop()
  {
    Task.Run((Action) PopupManager.RunUpdateLoop, SeoTools.SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token);
  }

  private static void RunUpdateLoop()
  {
    while (PopupManager.sessionActive)
    {
      // Next(1, 3) gives 1 or 2, so the wait is 0.5 s or 1 s.
      Task.Delay(TimeSpan.FromSeconds((double) PopupManager.random.Next(1, 3) / 2.0)).Wait();
      if (!PopupManager.activeWindows.Contains(SeoTools.SeoToolsFunctions.ActiveExcelHwnd))
        continue;
      // Gets the next address before EndPopupSession sets currentUrl to null.
      string nextUrl = SeoTools.UrlProcessingMonitor.GetNextRandomUrl(PopupManager.currentUrl);
      PopupManager.EndPopupSession(PopupManager.currentUrl);
      if (nextUrl == null)
        continue;
      PopupManager.ShowPopup(nextUrl);
      PopupManager.currentUrl = nextUrl;
      // The next address continues the session that EndPopupSession closed for the last one.
      PopupManager.sessionActive = true;
      PopupManager.activeWindows.Add(SeoTools.SeoToolsFunctions.ActiveExcelHwnd);
    }
  }
}
