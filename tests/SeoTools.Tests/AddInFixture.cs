using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using ExcelDna.Integration;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>Loads the add-in once through the Excel-DNA stand-in, as Excel does, and closes it at the end.</summary>
    public class AddInFixture : IDisposable
    {
        /// <summary>The update site, the store (refusing), and the analytics and crash-report receivers, all on 127.0.0.1.</summary>
        public static readonly Receiver Updates = new Receiver(), Store = new Receiver(), Analytics = new Receiver(), Reports = new Receiver();

        public AddInFixture()
        {
            // The store stand-in refuses every register, verify and trial with the store's error codes.
            Store.Answer = path => (401, "", path.EndsWith("/trial") ? "EmailHadTrial" : path.EndsWith("/register") ? "CustomerNotFound" : "ActivationNotFound");
            // SeoToolsConfig and Bugsink read these once, so they are set before the add-in loads.
            Environment.SetEnvironmentVariable("SEOTOOLS_LATEST_VERSION_URL", Updates.Url("latestversion.txt?v={0}"));
            Environment.SetEnvironmentVariable("SEOTOOLS_LATEST_MANUAL32_URL", Updates.Url("latestmanual32"));
            Environment.SetEnvironmentVariable("SEOTOOLS_STORE_DOMAIN", Store.Url(""));
            Environment.SetEnvironmentVariable("SEOTOOLS_POSTHOG_HOST", Analytics.Url(""));
            Environment.SetEnvironmentVariable("SEOTOOLS_BUGSINK_DSN", $"http://key@127.0.0.1:{Reports.Port}/5");
            // Mono has no WMI, which the fingerprint is computed from: the user's settings file starts
            // with a fingerprint kept in it, as the add-in keeps it once computed (CachedFingerPrint).
            var config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SeoTools", "SeoTools.config.xml");
            if (!File.Exists(config))
            {
                var settings = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeoTools.config.xml"));
                var fingerPrint = ProtectedData.Protect(Encoding.Unicode.GetBytes("TEST-FING-ERPR-INT0"), new byte[5], DataProtectionScope.CurrentUser);
                settings.Root.Add(new XElement("CachedFingerPrint", Convert.ToBase64String(fingerPrint)));
                Directory.CreateDirectory(Path.GetDirectoryName(config));
                settings.Save(config);
            }
            AddInHost.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeoTools.dll"));
        }

        public void Dispose()
        {
            AddInHost.Close();
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
