using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Registration;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>The HTTP, domain and SQL worksheet functions, called behind the licence check.</summary>
    [Collection("AddIn")]
    public class FunctionsHttpTests
    {
        static LocalServer RedirectChain()
        {
            var server = new LocalServer();
            return server.Page("a", "", status: 301, location: server.Url("b"))
                .Page("b", "", status: 302, location: "/c")
                .Page("c", "<html><body>Alpha beta</body></html>");
        }

        [Fact]
        public void TheFunctionsAreRegistered()
        {
            var names = new[] { "HttpStatusFinalLocation", "HttpStatusFinalHop", "FinalLocationAsync", "IpAddress", "RegexMatch", "SqlQueryAsync", "ConvertTableAsync", "SEO_HTTP_STATUS", "SEO_HTTP_HEADER", "CsQueryOnUrl" };

            Assert.Empty(names.Except(ExcelRegistration.RegisteredNames));
        }

        [Fact]
        public async Task HttpStatusFinalLocationListsTheHopsAfterTheFirst()
        {
            using (var server = RedirectChain())
            {
                var hops = (object[,])await SeoToolsFunctions.HttpStatusFinalLocation(server.Url("a"), CancellationToken.None);

                Assert.Equal(new object[] { server.Url("b"), server.Url("c") }, hops.Cast<object>());
            }
        }

        [Theory]
        [InlineData("a", 2)]
        [InlineData("c", 0)]
        public async Task HttpStatusFinalHopCountsTheRedirects(string path, int hops)
        {
            using (var server = RedirectChain())
                Assert.Equal(hops, await SeoToolsFunctions.HttpStatusFinalHop(server.Url(path), CancellationToken.None));
        }

        [Fact]
        public async Task FinalLocationIsTheEndOfTheRedirectChain()
        {
            using (var server = RedirectChain())
                Assert.Equal(server.Url("c"), await SeoToolsFunctions.FinalLocationAsync(server.Url("a"), CancellationToken.None));
        }

        [Theory]
        [InlineData("alpha", false, true)]
        [InlineData("alpha", true, false)]
        [InlineData("gamma", false, false)]
        public async Task RegexMatchTellsWhetherThePageMatches(string regex, bool caseSensitive, bool expected)
        {
            using (var server = RedirectChain())
                Assert.Equal(expected, await SeoToolsFunctions.RegexMatch(server.Url("c"), regex, caseSensitive));
        }

        [Theory]
        [InlineData("a", null, "301 Moved Permanently {b}")]
        [InlineData("b", "code", "302")]
        public async Task SeoHttpStatusGivesTheStatusOfTheFirstAnswer(string path, string part, string expected)
        {
            using (var server = RedirectChain())
                Assert.Equal(expected.Replace("{b}", server.Url("b")), await SeoToolsFunctions.HttpStatusFunc(server.Url(path), null, part, CancellationToken.None));
        }

        [Fact]
        public async Task SeoHttpHeaderGivesTheNamedHeaderOrAllHeaders()
        {
            using (var server = RedirectChain())
            {
                Assert.Equal("text/html; charset=utf-8", await SeoToolsFunctions.HttpHeaderFunc(server.Url("c"), "Content-Type", CancellationToken.None));
                Assert.Equal(ExcelError.ExcelErrorNull, await SeoToolsFunctions.HttpHeaderFunc(server.Url("c"), "X-None", CancellationToken.None));
                var all = (string[,])await SeoToolsFunctions.HttpHeaderFunc(server.Url("c"), "", CancellationToken.None);
                Assert.Contains("Content-Type", Enumerable.Range(0, all.GetLength(0)).Select(i => all[i, 0]));
            }
        }

        [Fact]
        public async Task CsQueryOnUrlGivesTheTextsOrAttributesOfTheSelectedElements()
        {
            using (var server = new LocalServer().Page("list", "<html><body><ul><li class='x'>one</li><li class='y'>two</li></ul></body></html>"))
            {
                Assert.Equal(new object[] { "one", "two" }, ((object[,])await SeoToolsFunctions.CsQueryOnUrl(server.Url("list"), "li", null, null, null)).Cast<object>());
                Assert.Equal(new object[] { "x", "y" }, ((object[,])await SeoToolsFunctions.CsQueryOnUrl(server.Url("list"), "li", "class", null, null)).Cast<object>());
            }
        }

        [Fact]
        public async Task DownloadFileAsyncSavesTheServedBytes()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var server = new LocalServer().Page("file.txt", "served bytes", "text/plain"))
            {
                var path = (string)await SeoToolsFunctions.DownloadFileAsync(server.Url("file.txt"), folder, "saved.txt", CancellationToken.None);
                Assert.Equal("served bytes", File.ReadAllText(Path.Combine(folder, "saved.txt")));
                Assert.EndsWith("saved.txt", path);
            }
        }

        /// <summary>A malformed or missing url gives each function the error rules' value (#VALUE! by default).</summary>
        [Theory]
        [InlineData("HttpStatusFinalLocation")]
        [InlineData("HttpStatusFinalHop")]
        [InlineData("FinalLocationAsync")]
        [InlineData("IpAddress")]
        [InlineData("RegexMatch")]
        [InlineData("HttpStatusFunc")]
        [InlineData("HttpHeaderFunc")]
        [InlineData("CsQueryOnUrl")]
        [InlineData("DownloadFileAsync")]
        public async Task ABadUrlGivesTheErrorValue(string function)
        {
            var method = typeof(SeoToolsFunctions).GetMethod(function);
            var arguments = method.GetParameters().Select(p => p.ParameterType == typeof(CancellationToken) ? CancellationToken.None : p.ParameterType == typeof(bool) ? (object)false : "").ToArray();
            arguments[0] = function == "IpAddress" || function == "RegexMatch" ? "" : "not a url";

            Assert.Equal(ExcelError.ExcelErrorValue, await (Task<object>)method.Invoke(null, arguments));
        }

        // The HTTP settings button writes an =HttpSettings(…) formula; the function gives the settings
        // it names as the XML that the other functions read, and a malformed interval its error value.
        [Fact]
        public void TheHttpSettingsFormulaGivesTheSettingsTheOtherFunctionsRead()
        {
            var chosen = new HttpSettings { Cache = false, IntervalBetweenRequestsRandomFrom = 2, IntervalBetweenRequestsRandomTo = 5, IntervalBetweenRequestsIfSame = HttpSettings.IntervalBetweenRequestsIfSameOptions.Domain, RequestMethod = "POST", RequestHeaders = new System.Collections.Specialized.NameValueCollection { { "X-A", "1" } } };
            Assert.Equal("HttpSettings(,,,\"2|5|Domain\",\"POST\",,,{\"X-A\",\"1\"})", chosen.SerializeAsFormula());

            var read = HttpSettings.Parse((string)SeoToolsFunctions.HttpSettingsFormula(false, false, false, "2|5|Domain", "POST", null, null, new object[,] { { "X-A", "1" } }, null, null, null, null, null, false));
            Assert.Equal((false, 2, 5, HttpSettings.IntervalBetweenRequestsIfSameOptions.Domain, "POST", "1"),
                (read.Cache, read.IntervalBetweenRequestsRandomFrom, read.IntervalBetweenRequestsRandomTo, read.IntervalBetweenRequestsIfSame, read.RequestMethod, read.RequestHeaders["X-A"]));
            Assert.Equal(ExcelError.ExcelErrorValue, SeoToolsFunctions.HttpSettingsFormula(true, false, false, "2", null, null, null, null, null, null, null, null, null, false));
        }

        [Fact]
        public async Task TheSqlFunctionsGiveTheErrorValueWhenTheServerCannotBeReached()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var sql = new XElement("SqlConnection", new XAttribute("ConnectionString", $"Data Source=127.0.0.1,{port};Initial Catalog=seo;User ID=seo;Password=seo;Connect Timeout=3"));
            SeoToolsSettings.Instance.GetRoot().Add(sql);
            try
            {
                Assert.Contains($"127.0.0.1,{port}", SeoToolsSettings.Instance.SqlConnectionString);
                Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.SqlQueryAsync("SELECT 1", CancellationToken.None));
                Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.ConvertTableAsync("SELECT 1", false, CancellationToken.None));
            }
            finally
            {
                sql.Remove();
            }
        }
    }
}
