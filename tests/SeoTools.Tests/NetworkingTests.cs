using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Networking;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class NetworkingTests
    {
        const string ExampleAnswer =
            "   Domain Name: EXAMPLE.COM\r\n" +
            "   Updated Date: 2024-08-14T07:01:34Z\r\n" +
            "   Creation Date: 1995-08-14T04:00:00Z\r\n" +
            "   Registry Expiry Date: 2025-08-13T04:00:00Z\r\n";

        [Theory]
        [InlineData(@"created:\s*(\S+)", "yyyy-MM-dd", "created: 2001-02-03", "2001-02-03")]
        [InlineData(@"created:\s*(\S+)", null, "created: 3.2.2001", "2001-02-03")]
        [InlineData(@"created:\s*(.+?)\r", null, "created: 03-Feb-2001 10:00:00 UTC\r\n", "2001-02-03")]
        [InlineData(@"created:\s*(.+?)\r", null, "created: Sat Feb 3 10:00:00 GMT 2001\r\n", "2001-02-03")]
        [InlineData(@"created:\s*(\S+)", null, "created: 2001-02-03T04:00:00", "2001-02-03")]
        [InlineData(@"created:\s*(\S+)", "yyyy-MM-dd", "created: soon", null)]
        [InlineData(@"created:\s*(\S+)", null, "no such line", null)]
        [InlineData(null, null, "created: 2001-02-03", null)]
        public void WhoIsDatesAreReadWithTheRuleOfTheTld(string regex, string format, string answer, string expected)
        {
            var tld = new SeoToolsSettings.Tld { WhoIsCreatedRegexPattern = regex, WhoIsCreatedDateFormat = format };

            Assert.Equal(expected, WhoIs.ParseDomainCreated("example.com", tld, answer)?.ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void AWhoIsDateWithoutAYearThatHasPassedFallsInNextYear()
        {
            var tld = new SeoToolsSettings.Tld { WhoIsExpiresRegexPattern = @"expires:\s*(.+)", WhoIsExpiresDateFormat = "dd MMM" };

            Assert.Equal(new DateTime(DateTime.Now.Year + 1, 1, 1), WhoIs.ParseDomainExpires("example.com", tld, "expires: 01 Jan"));
        }

        [Fact]
        public void TheNotFoundRuleMeansNotRegisteredAndTheErrorRuleThrowsItsMessage()
        {
            var tld = new SeoToolsSettings.Tld { WhoIsNotFoundRegexPattern = "no match for", WhoIsErrorRegexPattern = "error: (.+)" };

            Assert.False(WhoIs.ParseIsDomainRegistered("free.com", tld, "No match for \"FREE.COM\"."));
            Assert.True(WhoIs.ParseIsDomainRegistered("example.com", tld, ExampleAnswer));
            Assert.Equal("quota exceeded", Assert.Throws<Exception>(() => WhoIs.ParseError("example.com", tld, "Error: quota exceeded")).Message);
        }

        // The WHOIS rule editor keeps a rule by SaveTlds: a reload reads it back from the settings file,
        // the server trimmed and lowercased, the patterns trimmed, the error pattern as written.
        [Fact]
        public void ARuleSavedByTheEditorIsReadBackAfterAReload()
        {
            var kept = SeoToolsSettings.Instance.Tlds["com"];
            SeoToolsSettings.Instance.Tlds["com"] = new SeoToolsSettings.Tld { Name = "com", WhoIsServer = " WHOIS.Local ", WhoIsNotFoundRegexPattern = "No Match", WhoIsErrorRegexPattern = "Error: (.*)", WhoIsDelayMs = 5 };
            try
            {
                SeoToolsSettings.Instance.SaveTlds();
                SeoToolsSettings.Instance.Init();   // what the reload button runs first
                var read = SeoToolsSettings.Instance.Tlds["com"];
                Assert.Equal(("whois.local", "No Match", "Error: (.*)", 5), (read.WhoIsServer, read.WhoIsNotFoundRegexPattern, read.WhoIsErrorRegexPattern, read.WhoIsDelayMs));
            }
            finally
            {
                SeoToolsSettings.Instance.Tlds["com"] = kept;
                SeoToolsSettings.Instance.SaveTlds();
            }
        }

        [Fact]
        public async Task WhoIsAsksTheServerOfTheTldRuleInTheSettings()
        {
            const string server = "Tlds/Tld[@Name='com']/@WhoIsServer";
            var shipped = (string)((object[,])SeoToolsSettings.ExternalGet(server))[0, 0];
            var queries = new List<string>();
            var listener = new TcpListener(IPAddress.Loopback, 43);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            var serving = Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var query = new StreamReader(stream, Encoding.ASCII).ReadLine();
                        queries.Add(query);
                        var answer = Encoding.ASCII.GetBytes(query == "example.com" ? ExampleAnswer : "No match for \"" + query.ToUpper() + "\".\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
            });
            SeoToolsSettings.ExternalSet(server, "127.0.0.1");
            try
            {
                var answer = await WhoIs.LookupAsync("example.com", WhoIs.RecordType.Domain, CancellationToken.None);
                var tld = WhoIs.GetTld("example.com");

                Assert.Equal(ExampleAnswer, answer.Replace(Environment.NewLine, "\r\n"));
                Assert.Equal(new DateTime(1995, 8, 14), WhoIs.ParseDomainCreated("example.com", tld, answer));
                Assert.Equal(new DateTime(2024, 8, 14), WhoIs.ParseDomainUpdated("example.com", tld, answer));
                Assert.Equal(new DateTime(2025, 8, 13), WhoIs.ParseDomainExpires("example.com", tld, answer));
                Assert.False(await WhoIs.IsDomainRegistered("free-name.com", CancellationToken.None));
                await serving;
                Assert.Equal(new[] { "example.com", "free-name.com" }, queries);
            }
            finally
            {
                listener.Stop();
                SeoToolsSettings.ExternalSet(server, shipped);
            }
        }

        [Theory]
        [InlineData("a", "all", 0, "301 Moved Permanently {b}")]
        [InlineData("a", "all", 1, "301 Moved Permanently {b}")]
        [InlineData("b", "code", 0, "302")]
        [InlineData("b", "location", 0, "/end")]
        [InlineData("end", "all", 0, "200 OK ")]
        [InlineData("gone", "all", 0, "404 Not Found")]
        public async Task TheHttpStatusOfEachHopOfARedirectChain(string path, string part, int interval, string expected)
        {
            using (var server = RedirectChain())
            {
                var settings = new HttpSettings { IntervalBetweenRequestsRandomFrom = interval, IntervalBetweenRequestsRandomTo = interval };

                var status = await HttpStatusLoader.GetHttpStatus(server.Url(path), settings, "GET", CancellationToken.None, part);

                Assert.Equal(expected.Replace("{b}", server.Url("b")), status);
            }
        }

        [Fact]
        public async Task TheFinalLocationFollowsTheWholeRedirectChain()
        {
            using (var server = RedirectChain())
            {
                var visited = await HttpStatusLoader.GetHttpStatusFinalLocation(server.Url("a"), new HttpSettings(), CancellationToken.None);

                Assert.Equal(new[] { server.Url("a"), server.Url("b"), server.Url("end") }, visited);
            }
        }

        static LocalServer RedirectChain()
        {
            var server = new LocalServer();
            return server.Page("a", "", status: 301, location: server.Url("b"))
                .Page("b", "", status: 302, location: "/end")   // root-relative; Mono reads "/end" alone as the file URI file:///end (a one-letter path it does not)
                .Page("end", "<html><body>end</body></html>");
        }

        [Fact]
        public async Task LocalhostResolvesToALoopbackAddressAndBack()
        {
            Assert.True(IPAddress.IsLoopback(IPAddress.Parse(await HostResolver.GetFirstAddressAsync("localhost"))));
            Assert.Equal("localhost", await HostResolver.GetHostNameAsync("localhost"));
            Assert.True(IPAddress.IsLoopback(IPAddress.Parse(await IpUtils.ResolveIp("localhost"))));
            Assert.Equal("localhost", await IpUtils.ResolveHostname("127.0.0.1"));
        }
    }
}
