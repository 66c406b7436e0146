using System.Net;
using SeoToolsUI.ViewModels;

namespace SeoTools.Utils
{
    /// <summary>The proxy of the add-in's own requests (store, updates, analytics): the StoreProxy setting.</summary>
    public static class ProxyFactory
    {
        public static IWebProxy Resolve()
        {
            var proxySettings = SeoToolsSettings.Instance.StoreProxy;
            if (proxySettings.Mode == UIProxyModel.ProxyMode.Manual && !string.IsNullOrEmpty(proxySettings.Server))
            {
                var proxy = new WebProxy(proxySettings.Server);
                if (!string.IsNullOrEmpty(proxySettings.Username))
                    proxy.Credentials = new NetworkCredential(proxySettings.Username, proxySettings.Password);
                return proxy;
            }
            var systemProxy = WebRequest.GetSystemWebProxy();
            systemProxy.Credentials = CredentialCache.DefaultCredentials;
            return systemProxy;
        }
    }
}
