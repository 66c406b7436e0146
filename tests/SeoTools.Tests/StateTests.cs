using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ExcelDna.Integration;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>Settings, cache and version functions, and the update check against a version text served on 127.0.0.1.</summary>
    [Collection("AddIn")]
    public class StateTests
    {
        /// <summary>Runs the action while closing every message box it opens (none is answered Yes).</summary>
        internal static void Dismissing(Action action)
        {
            int done = 0;
            var closer = new Thread(() =>
            {
                while (Volatile.Read(ref done) == 0)
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                        form.BeginInvoke(new Action(form.Close));
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            closer.Start();
            try { action(); }
            finally { Volatile.Write(ref done, 1); }
        }

        [Theory]
        [InlineData("2.0", "", true)]        // newer than the installed 1.0
        [InlineData("0.9", "", false)]       // older
        [InlineData("1.0.0.0", "", false)]   // the same
        [InlineData("2.0", "2.0", false)]    // newer, but not above PromptLatestVersionWhenGreaterThan
        [InlineData("2.1", "2.0", true)]     // above it
        [InlineData("2.0", "x", false)]      // a malformed threshold ends the check
        [InlineData("not a version", "", false)]
        public void UpdateCheckFlagsOnlyANewerVersion(string served, string promptAbove, bool available)
        {
            var settings = SeoToolsSettings.Instance;
            AddInFixture.Updates.Answer = path => (200, served + "\r\n", null);
            AddInHost.Calculate("SeoToolsSetConfig", "@CheckLatestVersionOnStartup", "true");
            settings.PromptLatestVersionWhenGreaterThan = promptAbove;
            settings.AddinUpdateAvailable = false;
            try
            {
                SeoToolsFunctions.CheckLatestVersion().Wait();
                Assert.Equal(available, settings.AddinUpdateAvailable);
                Assert.Equal("/latestversion.txt", AddInFixture.Updates.Received.Last().Path);
                Dismissing(ExcelAsyncUtil.RunQueuedMacros);   // the "New version available" prompt
            }
            finally
            {
                AddInHost.Calculate("SeoToolsSetConfig", "@CheckLatestVersionOnStartup", "false");
                settings.PromptLatestVersionWhenGreaterThan = "";
                settings.AddinUpdateAvailable = false;
            }
        }

        // DownloadNewAddin's own body names the WPF alert window, which Mono cannot compile: the test runs
        // the download that it hands to WaitableRunOnMainThread.
        [Fact]
        public void TheUpdateDownloadSavesTheServedZipInTheUpdateFolder()
        {
            AddInFixture.Updates.Answer = path => (200, "PK zip", null);
            var closure = typeof(UpdateAddin).GetNestedTypes(BindingFlags.NonPublic).Single(t => t.Name == "<>c");
            var download = closure.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.Name.StartsWith("<DownloadNewAddin>")).OrderBy(m => m.Name).First();
            try
            {
                download.Invoke(closure.GetField("<>9").GetValue(null), null);
                var zip = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(ExcelDnaUtil.XllPath)), "Update", "SeoToolsUpdate.zip");
                Assert.Equal("PK zip", File.ReadAllText(zip));
                Assert.Equal("/latestmanual32", AddInFixture.Updates.Received.Last().Path);
                Assert.True(UpdateAddin.AddinUpdateDownloaded);
            }
            finally { UpdateAddin.AddinUpdateDownloaded = false; }
        }

        [Fact]
        public void UpdateCheckFetchesNothingWhenSwitchedOff()
        {
            int before = AddInFixture.Updates.Received.Count;
            SeoToolsFunctions.CheckLatestVersion().Wait();
            Assert.Equal(before, AddInFixture.Updates.Received.Count);
        }

        [Fact]
        public void ClearCacheEmptiesWhatListCacheShows()
        {
            SeoToolsCache.Instance.GetCachedUrl("http://state.test/page", false, () => Task.FromResult("cached"), t => true, true, CancellationToken.None).Wait();

            Assert.True((int)AddInHost.Calculate("SeoToolsClearCache", "") >= 1);
            // Clearing everything drops the cache file in the background.
            for (int i = 0; i < 50 && !"".Equals(AddInHost.Calculate("SeoToolsListCache", "")); i++)
                Thread.Sleep(100);
            Assert.Equal("", AddInHost.Calculate("SeoToolsListCache", ""));

            // The background drop can land after the next value is fetched: a pattern still clears
            // that value, waiting in the queue while the store holds no table.
            SeoToolsCache.Instance.GetCachedUrl("http://state.test/other", false, () => Task.FromResult("cached"), t => true, true, CancellationToken.None).Wait();
            SeoToolsCache.Instance.DropCacheDb();
            Assert.Equal(1, AddInHost.Calculate("SeoToolsClearCache", "http://state.test/*"));
        }

        [Fact]
        public void FingerPrintIsStable()
        {
            var first = (string)AddInHost.Calculate("SeoToolsFingerPrint");
            Assert.False(string.IsNullOrEmpty(first));
            Assert.Equal(first, AddInHost.Calculate("SeoToolsFingerPrint"));
        }

        [Fact]
        public void SetConfigWritesTheFileAndAReloadReadsAnEditedOne()
        {
            var file = SeoToolsSettings.ConfigFilePath.FullName;
            AddInHost.Calculate("SeoToolsSetConfig", "@ShowStartWindowIfPro", "false");
            try
            {
                Assert.Contains("ShowStartWindowIfPro=\"false\"", System.IO.File.ReadAllText(file));
                System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("ShowStartWindowIfPro=\"false\"", "ShowStartWindowIfPro=\"maybe\""));
                AddInHost.Press("ReloadSettingsButton_Click");
                Assert.Equal("maybe", ((object[,])AddInHost.Calculate("SeoToolsGetConfig", "@ShowStartWindowIfPro"))[0, 0]);
                Assert.False(SeoToolsSettings.Instance.ShowStartWindowIfPro);   // on only when "true" or missing
                // An element chosen by an attribute predicate is an element, not an attribute.
                AddInHost.Calculate("SeoToolsSetConfig", "Tlds/Tld[@Name='net']", "kept");
                Assert.Equal("kept", ((object[,])AddInHost.Calculate("SeoToolsGetConfig", "Tlds/Tld[@Name='net']"))[0, 0]);
            }
            finally
            {
                AddInHost.Calculate("SeoToolsSetConfig", "@ShowStartWindowIfPro", "true");
                AddInHost.Calculate("SeoToolsSetConfig", "Tlds/Tld[@Name='net']", "");
            }
        }

        // Before opening the editor, the button reads, parses and saves the settings file back: a
        // file that does not parse is left as it is.
        [Fact]
        public void EditingTheConfigSavesAParsedFileBackAndLeavesAMalformedOne()
        {
            var file = SeoToolsSettings.ConfigFilePath.FullName;
            var kept = File.ReadAllText(file);
            try
            {
                File.WriteAllText(file, "<SeoTools><A /></SeoTools>");
                AddInHost.Press("OpenConfigInNotepadButton_Click");
                Assert.Contains("<SeoTools>\r\n  <A />", File.ReadAllText(file).Replace(Environment.NewLine, "\r\n"));
                File.WriteAllText(file, "<SeoTools>");
                AddInHost.Press("OpenConfigInNotepadButton_Click");
                Assert.Equal("<SeoTools>", File.ReadAllText(file));
            }
            finally { File.WriteAllText(file, kept); }
        }

        // The global HTTP settings that the settings window returns are kept in the settings file, and
        // a function without settings of its own fetches with them.
        [Fact]
        public void GlobalHttpSettingsAreKeptAndUsedByFunctionsWithoutSettings()
        {
            var kept = SeoToolsSettings.Instance.GlobalHttpSettings;
            SeoToolsSettings.Instance.GlobalHttpSettings = new HttpSettings { Cache = false, RequestMethod = "HEAD" };
            try
            {
                var file = System.Xml.Linq.XDocument.Load(SeoToolsSettings.ConfigFilePath.FullName).Root.Element("HttpDownloader").Element("GlobalSettings");
                var read = HttpSettings.Parse(file, new HttpSettings());
                Assert.Equal((false, "HEAD"), (read.Cache, read.RequestMethod));
                Assert.Same(SeoToolsSettings.Instance.GlobalHttpSettings, HttpSettings.Parse((string)null));
            }
            finally { SeoToolsSettings.Instance.GlobalHttpSettings = kept; }
        }

        [Fact]
        public void GetConfigOfAMissingSettingIsEmpty()
        {
            Assert.Equal("", AddInHost.Calculate("SeoToolsGetConfig", "@NoSuchSetting"));
        }

        [Fact]
        public void AMalformedSettingsFileIsReplacedByTheFactorySettings()
        {
            var file = SeoToolsSettings.ConfigFilePath.FullName;
            var kept = System.IO.File.ReadAllText(file);
            System.IO.File.WriteAllText(file, "<SeoTools");
            try
            {
                Dismissing(() => SeoToolsSettings.Instance.Init());   // "Unable to load config file"
                Assert.Contains("CheckLatestVersionOnStartup", System.IO.File.ReadAllText(file));
                Assert.True(SeoToolsSettings.Instance.SendUsageStatistics);
            }
            finally
            {
                System.IO.File.WriteAllText(file, kept);
                SeoToolsSettings.Instance.Init();
            }
        }
    }
}
