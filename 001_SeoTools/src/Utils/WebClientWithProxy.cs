/*
 * A WebClient that goes through the proxy set in the add-in's settings (SeoToolsSettings
 * StoreProxy): a manual proxy uses its server and, when a user name is given, its credentials;
 * otherwise the system proxy is used with the default credentials. Adds a cancellable data
 * download.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Utils
{
    public class WebClientWithProxy : WebClient
    {
        public WebClientWithProxy()
        {
            Proxy = ProxyFactory.Resolve();
        }

        public async Task<byte[]> DownloadDataTaskAsync(Uri address, CancellationToken cancellationToken)
        {
            using (cancellationToken.Register(CancelAsync))
            {
                return await DownloadDataTaskAsync(address);
            }
        }
    }
}
