/*
 * Adds a cancellable download to WebClient. Cancelling the token calls CancelAsync on the client.
 * The resulting RequestCanceled WebException is turned into OperationCanceledException when the
 * token caused it, and any other failure is rethrown unchanged.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools
{
  public static class WebClientExtensions
  {
    public static async Task<byte[]> DownloadDataTaskAsync(this WebClient webClient, Uri uri, CancellationToken cancellationToken)
    {
      // Fails before any request is sent if the token is already cancelled.
      cancellationToken.ThrowIfCancellationRequested();
      // Disposing the registration when the download ends keeps a later cancellation from reaching
      // this client.
      using (cancellationToken.Register(new Action(webClient.CancelAsync)))
      {
        try
        {
          webClient.Headers.Add("user-agent", " Mozilla/5.0 (Windows NT 6.1; WOW64; rv:25.0) Gecko/20100101 Firefox/25.0");
          return await webClient.DownloadDataTaskAsync(uri);
        }
        catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
        {
          // A cancelled request shows up as WebException with status RequestCanceled. If the token
          // caused it, this throws OperationCanceledException; otherwise the original exception is
          // kept.
          cancellationToken.ThrowIfCancellationRequested();
          throw;
        }
      }
    }
  }
}
