using System;
using System.IO;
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
            // SeoToolsConfig and Bugsink read these once, so they are set before the add-in loads.
            Environment.SetEnvironmentVariable("SEOTOOLS_LATEST_VERSION_URL", Updates.Url("latestversion.txt?v={0}"));
            Environment.SetEnvironmentVariable("SEOTOOLS_STORE_DOMAIN", Store.Url(""));
            Environment.SetEnvironmentVariable("SEOTOOLS_POSTHOG_HOST", Analytics.Url(""));
            Environment.SetEnvironmentVariable("SEOTOOLS_BUGSINK_DSN", $"http://key@127.0.0.1:{Reports.Port}/5");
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
