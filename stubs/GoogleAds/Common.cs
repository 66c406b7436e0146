// Stand-in for Google.Api.Ads.Common (Lib, Util, Util.Reports) of the Google Ads API client (not served):
// the user, its configuration and the report download, with only the members SeoTools calls.
using System;
using System.IO;
using System.IO.Compression;

namespace Google.Api.Ads.Common.Lib
{
    public class AppConfigBase
    {
        public string OAuth2ClientId { get; set; }
        public string OAuth2ClientSecret { get; set; }
        public string OAuth2RefreshToken { get; set; }
    }

    public class AppConfig : AppConfigBase { }

    public class ServiceSignature
    {
        public ServiceSignature(Type serviceType) { ServiceType = serviceType; }
        public Type ServiceType { get; }
    }

    public class AdsClient
    {
        public AdsUser User { get; internal set; }
    }

    public abstract class AdsUser
    {
        protected AdsUser(AppConfig config) { Config = config; }
        public AppConfig Config { get; }

        /// <summary>Creates the client of the service named by the signature, for this user.</summary>
        public AdsClient GetService(ServiceSignature signature)
        {
            var client = (AdsClient)Activator.CreateInstance(signature.ServiceType);
            client.User = this;
            return client;
        }
    }
}

namespace Google.Api.Ads.Common.Util
{
    public static class MediaUtilities
    {
        public static byte[] DeflateGZipData(byte[] data)
        {
            using (var input = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}

namespace Google.Api.Ads.Common.Util.Reports
{
    public class ReportResponse : IDisposable
    {
        private readonly Func<byte[]> download;
        public ReportResponse(Func<byte[]> download) { this.download = download; }
        public Action<byte[]> OnDownloadSuccess { get; set; }
        public Action<Exception> OnFailed { get; set; }
        public byte[] Download() => download();
        public void DownloadAsync()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                byte[] bytes;
                try { bytes = Download(); }
                catch (Exception e) { OnFailed?.Invoke(e); return; }
                OnDownloadSuccess?.Invoke(bytes);
            });
        }
        public void Dispose() { }
    }
}
