using System;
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
            var names = new[] { "HttpStatusFinalLocation", "HttpStatusFinalHop", "FinalLocationAsync", "IpAddress", "RegexMatch", "SqlQueryAsync", "ConvertTableAsync" };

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

        /// <summary>A malformed or missing url gives each function the error rules' value (#VALUE! by default).</summary>
        [Theory]
        [InlineData("HttpStatusFinalLocation")]
        [InlineData("HttpStatusFinalHop")]
        [InlineData("FinalLocationAsync")]
        [InlineData("IpAddress")]
        [InlineData("RegexMatch")]
        public async Task ABadUrlGivesTheErrorValue(string function)
        {
            var method = typeof(SeoToolsFunctions).GetMethod(function);
            var arguments = method.GetParameters().Select(p => p.ParameterType == typeof(CancellationToken) ? CancellationToken.None : p.ParameterType == typeof(bool) ? (object)false : "").ToArray();
            arguments[0] = function == "IpAddress" || function == "RegexMatch" ? "" : "not a url";

            Assert.Equal(ExcelError.ExcelErrorValue, await (Task<object>)method.Invoke(null, arguments));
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
