using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using ExcelDna.Registration;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The worksheet functions of SeoToolsFunctions.cs, .2.2.cs and .3.cs, as Excel calls them: the
    /// gated ones directly (behind the licence check), DumpTo ([Free]) through the host.
    /// </summary>
    [Collection("AddIn")]
    public class FunctionsTextTests
    {
        static readonly CancellationToken None = CancellationToken.None;

        const string Page = "<html><head><meta charset=\"utf-8\"><title> Local page </title>" +
                            "<meta name=\"description\" content=\"About it\"><meta name=\"keywords\" content=\"k1,k2\"><meta name=\"robots\" content=\"noindex\">" +
                            "<link rel=\"canonical\" href=\"http://127.0.0.1/canon\"></head><body>" +
                            "<h1>One</h1><h2>Two</h2><h3>Three</h3><h3>Four</h3><p>alpha beta gamma</p>" +
                            "<a href=\"/a\">in</a><a href=\"/a\">in</a><a href=\"http://other.example/x\">out</a>" +
                            "</body></html>";

        // The text nodes: "Local page", "One", "Two", "Three", "Four", "alpha beta gamma", "in", "in", "out".
        const int TextBytes = 10 + 3 + 3 + 5 + 4 + 16 + 2 + 2 + 3;
        static readonly int PageBytes = Encoding.UTF8.GetByteCount(Page);

        static async Task<object> OnPage(Func<string, Task<object>> function)
        {
            using (var server = new LocalServer().Page("page", Page))
                return await function(server.Url("page"));
        }

        static string ClosedUrl()
        {
            using (var server = new LocalServer()) return server.Url("closed");
        }

        [Fact]
        public void AutoOpenRegistersEveryFunctionOfTheParts()
        {
            var names = new[]
            {
                "DirectoryList", "Distinct", "DomainAge", "DownloadFile", "FindDuplicateContent", "Format", "FriendlyUrl", "GetTextOnUrl",
                "HtmlCanonical", "HtmlDecode", "HtmlEncode", "HtmlFirst", "HtmlH1", "HtmlH2", "HtmlH3", "HtmlMeta", "HtmlMetaDescription",
                "HtmlMetaKeywords", "HtmlMetaRobots", "HtmlTitle", "HttpHeader", "LCS", "LinkCount", "MdFive", "NewGuid", "NiceColors",
                "NormalizeWhitespace", "PageCodeSize", "PageCodeToTextRatio", "PageEncoding", "PageSize", "PageTextSize", "ParseNumber",
                "PixelWidth", "Razor", "StringJoin", "StripWhitespace", "DumpTo", "UrlDecode", "UrlEncode", "UrlProperty", "Velocity",
                "WhoIs", "WhoIsDomainCreated", "WhoIsDomainExpires", "WhoIsDomainUpdated", "WordCount"
            };

            Assert.Empty(names.Except(ExcelRegistration.RegisteredNames, StringComparer.OrdinalIgnoreCase));
        }

        // ---- On-page HTML (F1)

        [Fact]
        public async Task HtmlTitleIsTheTrimmedTitle() =>
            Assert.Equal("Local page", await OnPage(url => SeoToolsFunctions.HtmlTitle(url, None)));

        [Fact]
        public async Task HtmlH1H2H3AreTheFirstHeadings()
        {
            using (var server = new LocalServer().Page("page", Page))
            {
                var url = server.Url("page");
                Assert.Equal(new object[] { "One", "Two", "Three" },
                    new[] { await SeoToolsFunctions.HtmlH1(url, None), await SeoToolsFunctions.HtmlH2(url, None), await SeoToolsFunctions.HtmlH3(url, None) });
            }
        }

        [Theory]
        [InlineData("H3", 2, "Three; Four")]
        [InlineData("p", 0, "alpha beta gamma")]
        [InlineData("table", 1, "")]
        public async Task HtmlFirstIsTheElementsOfTheTagUpToTheNth(string tag, int index, string expected) =>
            Assert.Equal(expected, await OnPage(url => SeoToolsFunctions.HtmlFirst(url, tag, index, None)));

        [Fact]
        public async Task HtmlCanonicalIsTheCanonicalLink() =>
            Assert.Equal("http://127.0.0.1/canon", await OnPage(url => SeoToolsFunctions.HtmlCanonical(url, None)));

        [Fact]
        public async Task HtmlMetaAndItsNamedFormsReadTheMetaContent()
        {
            using (var server = new LocalServer().Page("page", Page))
            {
                var url = server.Url("page");
                Assert.Equal(new object[] { "k1,k2", "About it", "k1,k2", "noindex" }, new[]
                {
                    await SeoToolsFunctions.HtmlMeta(url, "KEYWORDS", None), await SeoToolsFunctions.HtmlMetaDescription(url, None),
                    await SeoToolsFunctions.HtmlMetaKeywords(url, None), await SeoToolsFunctions.HtmlMetaRobots(url, None)
                });
            }
        }

        [Fact]
        public async Task GetTextOnUrlGivesTheBodyOrItsText()
        {
            Assert.Equal(Page, await OnPage(url => SeoToolsFunctions.GetTextOnUrl(url, false, null, None)));
            Assert.Equal("Local page One Two Three Four alpha beta gamma in in out", await OnPage(url => SeoToolsFunctions.GetTextOnUrl(url, true, null, None)));
        }

        // ---- Page metrics (F2)

        [Theory]
        [InlineData("", false, 3)]
        [InlineData("all", true, 2)]
        [InlineData("Internal", false, 2)]
        [InlineData("external", false, 1)]
        public async Task LinkCountCountsTheLinksOfItsType(string type, bool distinct, int count) =>
            Assert.Equal(count, await OnPage(url => SeoToolsFunctions.LinkCount(url, type, distinct, None)));

        [Fact]
        public async Task PageSizeIsTheBytesOfThePageAndPageTextSizeThoseOfItsText()
        {
            Assert.Equal(PageBytes, await OnPage(url => SeoToolsFunctions.PageSize(url, None)));
            Assert.Equal(TextBytes, await OnPage(url => SeoToolsFunctions.PageTextSize(url, None)));
        }

        [Fact]
        public async Task PageCodeSizeIsWhatIsNotText() =>
            Assert.Equal(PageBytes - TextBytes, await OnPage(url => SeoToolsFunctions.PageCodeSize(url, None)));

        [Fact]
        public async Task PageCodeToTextRatioIsTextPerCodeByte() =>
            Assert.Equal((double)TextBytes / (PageBytes - TextBytes), (double)await OnPage(url => SeoToolsFunctions.PageCodeToTextRatio(url, None)), 9);

        [Fact]
        public async Task PageEncodingIsTheEncodingsWebName() =>
            Assert.Equal("utf-8", await OnPage(url => SeoToolsFunctions.PageEncoding(url, None)));

        [Fact]
        public async Task WordCountCountsTheWordsOutsideTheTags() =>
            Assert.Equal(12, await OnPage(url => SeoToolsFunctions.WordCount(url, None)));

        // A page that cannot be fetched gives each web function's error result (the error rules' #VALUE!).
        [Fact]
        public async Task AFailingUrlGivesTheErrorResultOfEachWebFunction()
        {
            var url = ClosedUrl();
            var results = new[]
            {
                await SeoToolsFunctions.HtmlTitle(url, None), await SeoToolsFunctions.HtmlFirst(url, "h1", 1, None),
                await SeoToolsFunctions.HtmlH1(url, None), await SeoToolsFunctions.HtmlCanonical(url, None),
                await SeoToolsFunctions.HtmlMeta(url, "robots", None), await SeoToolsFunctions.HtmlMetaDescription(url, None),
                await SeoToolsFunctions.GetTextOnUrl(url, true, null, None), await SeoToolsFunctions.HttpHeader(url, "", None),
                await SeoToolsFunctions.LinkCount(url, "all", false, None), await SeoToolsFunctions.PageSize(url, None),
                await SeoToolsFunctions.PageCodeSize(url, None), await SeoToolsFunctions.PageTextSize(url, None),
                await SeoToolsFunctions.PageCodeToTextRatio(url, None), await SeoToolsFunctions.PageEncoding(url, None),
            };
            Assert.All(results, r => Assert.Equal(ExcelError.ExcelErrorValue, r));
            Assert.Equal("", await SeoToolsFunctions.LinkCount(" ", "all", false, None));
            await Assert.ThrowsAsync<WebException>(() => SeoToolsFunctions.WordCount(url, None));
        }

        // ---- HTTP (F4)

        [Fact]
        public async Task HttpHeaderGivesOneHeaderAllOfThemOrNotFound()
        {
            using (var server = new LocalServer().Page("page", Page))
            {
                var url = server.Url("page");
                Assert.Equal("text/html; charset=utf-8", await SeoToolsFunctions.HttpHeader(url, "content-type", None));
                var all = (object[,])await SeoToolsFunctions.HttpHeader(url, "", None);
                Assert.Contains("Content-Type", Enumerable.Range(0, all.GetLength(0)).Select(i => all[i, 0]));
                Assert.Equal(ExcelError.ExcelErrorNull, await SeoToolsFunctions.HttpHeader(url, "X-None", None));
            }
        }

        [Fact]
        public async Task DownloadFileSavesTheFileInTheFolderItCreates()
        {
            var folder = Path.Combine(Path.GetTempPath(), "seotools-dl-" + Guid.NewGuid().ToString("N"));
            using (var server = new LocalServer().Page("file.txt", "content", "text/plain"))
            {
                var path = (string)await SeoToolsFunctions.DownloadFile(server.Url("file.txt"), folder, "saved.txt", None);

                Assert.Equal("content", File.ReadAllText(Path.Combine(folder, "saved.txt")));
                Assert.EndsWith("/saved.txt", path);
            }
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.DownloadFile(ClosedUrl(), "", "x.txt", None));
        }

        // ---- Domains (F5): the WHOIS server of .com pointed at a server on 127.0.0.1:43

        const string WhoIsAnswer =
            "   Domain Name: EXAMPLE.COM\r\n" +
            "   Updated Date: 2024-08-14T07:01:34Z\r\n" +
            "   Creation Date: 1995-08-14T04:00:00Z\r\n" +
            "   Registry Expiry Date: 2025-08-13T04:00:00Z\r\n";

        static async Task WithWhoIsServer(Func<Task> test)
        {
            const string server = "Tlds/Tld[@Name='com']/@WhoIsServer";
            var shipped = (string)((object[,])SeoToolsSettings.ExternalGet(server))[0, 0];
            var listener = new TcpListener(IPAddress.Loopback, 43);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var serving = Task.Run(() =>
            {
                try
                {
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        using (var stream = client.GetStream())
                        {
                            new StreamReader(stream, Encoding.ASCII).ReadLine();
                            var answer = Encoding.ASCII.GetBytes(WhoIsAnswer);
                            stream.Write(answer, 0, answer.Length);
                        }
                }
                catch (SocketException) { }
            });
            SeoToolsSettings.ExternalSet(server, "127.0.0.1");
            try { await test(); }
            finally
            {
                listener.Stop();
                SeoToolsSettings.ExternalSet(server, shipped);
            }
        }

        [Fact]
        public Task WhoIsGivesTheAnswerAndItsDates() => WithWhoIsServer(async () =>
        {
            Assert.Equal(WhoIsAnswer, ((string)await SeoToolsFunctions.WhoIs("example.com", None)).Replace(Environment.NewLine, "\r\n"));
            Assert.Equal(new DateTime(1995, 8, 14), await SeoToolsFunctions.WhoIsDomainCreated("example.com", None));
            Assert.Equal(new DateTime(2025, 8, 13).ToString(), await SeoToolsFunctions.WhoIsDomainExpires("http://www.example.com/page", None));
            Assert.Equal(new DateTime(2024, 8, 14).ToString(), await SeoToolsFunctions.WhoIsDomainUpdated("example.com", None));
            Assert.Equal((int)Math.Round((DateTime.Now - new DateTime(1995, 8, 14)).TotalDays), await SeoToolsFunctions.DomainAge("example.com", None));
        });

        [Fact]
        public async Task WhoIsOfADomainWithoutATldRuleFails()
        {
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.WhoIsDomainExpires("example.invalidtld", None));
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.WhoIsDomainUpdated("example.invalidtld", None));
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.DomainAge("", None));
            await Assert.ThrowsAsync<Exception>(() => SeoToolsFunctions.WhoIs("example.invalidtld", None));
            await Assert.ThrowsAsync<Exception>(() => SeoToolsFunctions.WhoIsDomainCreated("example.invalidtld", None));
        }

        // ---- Text and URLs (F6)

        [Theory]
        [InlineData("Ceci n'est pas une pipe, Étienne!", "ceci-n-est-pas-une-pipe-etienne")]
        [InlineData("  A  B ", "a-b")]
        public void FriendlyUrlMakesASlug(string text, string expected) => Assert.Equal(expected, SeoToolsFunctions.FriendlyUrl(text));

        [Fact]
        public void HtmlEncodeAndHtmlDecode()
        {
            Assert.Equal("&lt;b&gt;&#8364;&amp;", SeoToolsFunctions.HtmlEncode("<b>€&"));
            Assert.Equal("<b>€&lt;", SeoToolsFunctions.HtmlDecode("&lt;b&gt;&#8364;&amp;lt;"));
        }

        [Fact]
        public void UrlEncodeAndUrlDecode()
        {
            Assert.Equal("a+b%26c%c3%a9", SeoToolsFunctions.UrlEncode("a b&cé"));
            Assert.Equal("a b&cé", SeoToolsFunctions.UrlDecode("a+b%26c%c3%a9"));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.UrlEncode("x", "no-such-encoding"));
        }

        [Theory]
        [InlineData("http://www.example.com/a/b.html?q=1", "domain", null, null, "example.com")]
        [InlineData("https://www.shop.co.uk/a", "domain", null, null, "shop.co.uk")]
        [InlineData("https://www.shop.co.uk/a", "registrar", null, null, "co.uk")]
        [InlineData("https://www.shop.com/a", "domain", null, null, "shop.com")]
        [InlineData("https://www.shop.com/a", "registrar", null, null, "com")]
        [InlineData("example.com/a?q=1", "query", "q", null, "1")]
        [InlineData("example.com/a?q=1", "query", "q", "2", "http://example.com/a?q=2")]
        public void UrlPropertyReadsAPartOfTheUrl(string url, string property, string param, string value, string expected) =>
            Assert.Equal(expected, SeoToolsFunctions.UrlProperty(url, property, param, value));

        [Fact]
        public void UrlPropertyWithoutAPropertyIsAnError() =>
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.UrlProperty("example.com", "", null, null));

        [Fact]
        public void StringJoinStripWhitespaceNormalizeWhitespace()
        {
            Assert.Equal("a, , 1", SeoToolsFunctions.StringJoin(new object[] { "a", "", 1.0 }, ", "));
            Assert.Equal("a, 1", SeoToolsFunctions.StringJoin(new object[] { "a", "", 1.0 }, ", ", true));
            Assert.Equal("abc", SeoToolsFunctions.StripWhitespace(" a b\r\n\tc "));
            Assert.Equal(" a b c ", SeoToolsFunctions.NormalizeWhitespace(" a  b\r\n\tc "));
        }

        [Fact]
        public void FormatNumbersThePlaceholdersAcrossTheRanges()
        {
            object[] V(params object[] v) => v;
            Assert.Equal("a-c 1.5", SeoToolsFunctions.Format("{0}-{2} {3}", V("a", "b"), V("c", 1.5), V(ExcelEmpty.Value), V(ExcelMissing.Value), V(ExcelMissing.Value), V(ExcelMissing.Value), V(ExcelMissing.Value), V(ExcelMissing.Value), V(ExcelMissing.Value), V(ExcelMissing.Value)));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.Format("{5}", V("a"), V(), V(), V(), V(), V(), V(), V(), V(), V()));
        }

        [Fact]
        public void LcsAndFindDuplicateContent()
        {
            Assert.Equal("acd", SeoToolsFunctions.LCS("abcd", "xacyd"));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.LCS(null, "x"));
            Assert.Equal("abcd", SeoToolsFunctions.FindDuplicateContent("abcde", new object[] { "abcde", "xabxcd", 5.0, "zab" }));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.FindDuplicateContent("abc", null));
        }

        [Fact]
        public void MdFiveAndNewGuid()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", SeoToolsFunctions.MdFive("abc"));
            Assert.Equal("", SeoToolsFunctions.MdFive(" "));
            Assert.True(Guid.TryParse(SeoToolsFunctions.NewGuid(), out _));
            Assert.NotEqual(SeoToolsFunctions.NewGuid(), SeoToolsFunctions.NewGuid());
        }

        [Theory]
        [InlineData("(1,234.50)", "en-US", -1234.5)]
        [InlineData("1.234,5", "de-DE", 1234.5)]
        public void ParseNumberReadsTheNumberInTheLocale(string text, string locale, double expected) =>
            Assert.Equal(expected, SeoToolsFunctions.ParseNumber(text, locale));

        [Fact]
        public void ParseNumberOfNoNumberIsAnError() =>
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.ParseNumber("abc", "en-US"));

        [Fact]
        public void PixelWidthGrowsWithTheTextAndTheBoldFont()
        {
            var font = System.Drawing.FontFamily.GenericSansSerif.Name;
            var one = (int)SeoToolsFunctions.PixelWidth("mmmm", font, 16, false, false);
            Assert.True((int)SeoToolsFunctions.PixelWidth("mmmmmmmm", font, 16, false, false) > one);
            Assert.True((int)SeoToolsFunctions.PixelWidth("mmmm", font, 16, true, false) >= one);
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.PixelWidth(null, font, 16, false, false));
        }

        [Fact]
        public void NiceColorsStartWithTheBaseColour()
        {
            Assert.Equal(new object[] { "#ff0000", "#00ff00", "#0000ff" }, ((Array)SeoToolsFunctions.NiceColors("#ff0000", 3, false)).Cast<object>());
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.NiceColors("not a colour", 2, false));
        }

        [Fact]
        public void DistinctKeepsTheFirstOfEachRow()
        {
            var result = (object[,])SeoToolsFunctions.Distinct(new object[,] { { "a", 1.0 }, { "b", 2.0 }, { "a", 1.0 } });
            Assert.Equal(new object[,] { { "a", 1.0 }, { "b", 2.0 } }, result);
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.Distinct(null));
        }

        // ---- Templates (F7)

        [Fact]
        public void RazorRendersTheCells()
        {
            Assert.Equal("x and 2", SeoToolsFunctions.Razor("@Model.Dictionary[\"$\"][0] and @Model.Dictionary[\"$\"][1]", new object[] { "x", 2.0 }));
            Assert.Equal("<a href=\"u\">x</a>", SeoToolsFunctions.Razor("<a href=\"@Model.Dictionary[\"$\"][0]\">x</a>", new object[] { "u" }));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.Razor("@Model.Name(", new object[] { "x" }));
        }

        // The context keys of the values are hidden strings, so the template uses only its own references.
        [Fact]
        public void VelocityRendersTheTemplate()
        {
            Assert.Equal("3 x", SeoToolsFunctions.Velocity("#set($n = 3)$n x", new object[] { "1" }));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.Velocity("#if(true)x", new object[] { "1" }));
        }

        // ---- Files and cells (F8)

        [Fact]
        public void DirectoryListListsTheFolder()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "seotools-dir-" + Guid.NewGuid().ToString("N")));
            File.WriteAllText(Path.Combine(folder.FullName, "a.txt"), "");
            File.WriteAllText(Path.Combine(folder.FullName, "b.csv"), "");
            File.WriteAllText(Path.Combine(folder.CreateSubdirectory("sub").FullName, "c.txt"), "");

            object[] Listed(object r) => ((object[,])r).Cast<object>().OrderBy(o => o).ToArray();
            Assert.Equal(new object[] { "a.txt", "c.txt" }, Listed(SeoToolsFunctions.DirectoryList(folder.FullName, "*.txt", false, false, true)));
            Assert.Equal(new object[] { "sub" }, Listed(SeoToolsFunctions.DirectoryList(folder.FullName, null, true, false, false)));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.DirectoryList(Path.Combine(folder.FullName, "none"), null, false, false, false));
        }

        [Fact]
        public void DumpToWritesTheArrayIntoTheSheet()
        {
            var app = (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;
            app.Range["A1"].Formula = "=DumpTo(X1:Y2,H3)";
            var shown = AddInHost.Calculate("DumpTo", new object[,] { { 1.0, 2.0 }, { 3.0, 4.0 } }, new ExcelReference(2, 2, 7, 7, IntPtr.Zero), true);

            Assert.StartsWith("[DumpTo|", (string)shown);
            Assert.Equal(new object[] { 1.0, 3.0, 2.0, 4.0 }, new[] { "H3", "I3", "H4", "I4" }.Select(a => app.Range[a].Value).ToArray());
            Assert.Equal(ExcelError.ExcelErrorValue, AddInHost.Calculate("DumpTo", 1.0, null, false));
        }
    }
}
