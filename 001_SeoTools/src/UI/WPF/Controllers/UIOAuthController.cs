/*
 * Wraps the login progress window, which receives the optional cancellation token source.
 * CloseWithoutCancelling and UpdateMessage queue their work on the window's dispatcher with
 * BeginInvoke, so they can be called from other threads and return without waiting. Close and
 * ShowDialog act on the window directly, and ShowDialog blocks until it closes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers {
  public class UIOAuthController : IWindowController {
    private const String DefaultMessage = "Opening login page in your default web browser.";
    
    private UIOAuthWindow View { get; }
    private UIOAuthModel Model { get; }

    public UIOAuthController(string title, CancellationTokenSource cancellationTokenSource = null) {
      Model = new UIOAuthModel {
        Title = title,
        Message = DefaultMessage,
      };
      View = new UIOAuthWindow(Model, cancellationTokenSource);
    }

    public Window GetWindow() => View;
    
    public void Close() {
      View.Close();
    }

    public void CloseWithoutCancelling() {
      View.Dispatcher.BeginInvoke(new Action(View.CloseWithoutCancelling));
    }

    public void UpdateMessage(String message) {
      View.Dispatcher.BeginInvoke(new Action(() => {
        View.UpdateMessage(message);
      }));
    }
    
    public void ShowDialog() {
      WindowFactory.SetupWindow(GetWindow()).ShowDialog();
    }
  }
}
