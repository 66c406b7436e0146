using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class FetchTests
    {
        const string Page = "<html><head><meta charset=\"utf-8\"><title> Local page </title></head><body>" +
                            "<h1>Heading</h1><p>alpha beta gamma alpha beta gamma alpha beta gamma</p>" +
                            "<a href=\"/a\">in</a><a href=\"http://other.example/x\" rel=\"nofollow\">out</a><a href=\"http://other.example/y\">out2</a>" +
                            "</body></html>";

        static object[] Column(object listed) => listed is object[,] grid ? Enumerable.Range(0, grid.GetLength(0)).Select(i => grid[i, 0]).ToArray() : new[] { listed };

        [Fact]
        public async Task ASecondFetchIsAnsweredFromTheCacheUntilTheCacheIsCleared()
        {
            using (var server = new LocalServer().Page("cached", Page))
            {
                var url = server.Url("cached");
                Assert.Equal("utf-8", await SeoToolsFunctions.AlnEncoding(url, CancellationToken.None));
                Assert.Equal("utf-8", await SeoToolsFunctions.AlnEncoding(url, CancellationToken.None));
                Assert.Equal(1, server.Requests);
                // The cache queue writes its keys to the cache file about 30 seconds after the first fetch.
                for (int i = 0; i < 45 && !Column(AddInHost.Calculate("SeoToolsListCache", url)).Contains(url); i++)
                    await Task.Delay(1000);
                Assert.Contains(url, Column(AddInHost.Calculate("SeoToolsListCache", url)));
                var fromFile = await SeoToolsFetcher.FetchAsync(url, CancellationToken.None);
                Assert.Equal(new object[] { "utf-8", "text/html; charset=utf-8" }, new object[] { fromFile.Encoding.WebName, fromFile.Headers["Content-Type"] });
                Assert.Equal(1, server.Requests);

                AddInHost.Calculate("SeoToolsClearCache", url);
                Assert.DoesNotContain(url, Column(AddInHost.Calculate("SeoToolsListCache", url)));
                await SeoToolsFetcher.FetchAsync(url, CancellationToken.None);
                Assert.Equal(2, server.Requests);
            }
        }

        // While a page is fetched its URL stands in the status bar; the end of the last fetch empties the monitor and gives the status bar back to Excel.
        [Fact]
        public async Task AFetchShowsItsUrlInTheStatusBarAndEmptiesTheMonitorWhenDone()
        {
            using (var server = new LocalServer().Page("shown", Page, delay: 1000))
            {
                var application = (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;
                int emptied = 0;
                EventHandler onEmpty = (sender, e) => emptied++;
                UrlProcessingMonitor.ProcessingQueueEmpty += onEmpty;
                try
                {
                    var fetch = SeoToolsFetcher.FetchAsync(server.Url("shown"), CancellationToken.None);
                    for (int i = 0; i < 50 && UrlProcessingMonitor.Count == 0; i++)
                        await Task.Delay(10);
                    ExcelAsyncUtil.RunQueuedMacros();
                    Assert.Equal(server.Url("shown"), application.StatusBar);
                    await fetch;
                    ExcelAsyncUtil.RunQueuedMacros();
                    Assert.Equal((0, 1, (object)false), (UrlProcessingMonitor.Count, emptied, (object)application.StatusBar));
                }
                finally { UrlProcessingMonitor.ProcessingQueueEmpty -= onEmpty; }
            }
        }

        // A page parsed after a longer one reads its own bytes alone, not what the pooled buffer still holds.
        [Fact]
        public async Task APageParsedAfterALongerOneHoldsOnlyItsOwnText()
        {
            using (var server = new LocalServer().Page("long", "<html><body><p>" + new string('x', 3000) + "</p><p>stale</p></body></html>")
                                                 .Page("short", "<html><body><p>" + new string('y', 2100) + "</p></body></html>"))
            {
                Assert.Equal(2, (await SeoToolsFetcher.FetchAsync(server.Url("long"), CancellationToken.None)).HtmlDocument.DocumentNode.SelectNodes("//p").Count);
                var html = (await SeoToolsFetcher.FetchAsync(server.Url("short"), CancellationToken.None)).HtmlDocument.DocumentNode.OuterHtml;
                Assert.DoesNotContain("stale", html);
                Assert.DoesNotContain("\0", html);
            }
        }

        [Fact]
        public async Task AnErrorPageComesBackWithItsStatusAndIsNotCached()
        {
            using (var server = new LocalServer().Page("gone", "<html><body>gone</body></html>", status: 404))
            {
                var first = await SeoToolsFetcher.FetchAsync(server.Url("gone"), CancellationToken.None);
                var second = await SeoToolsFetcher.FetchAsync(server.Url("gone"), CancellationToken.None);
                Assert.StartsWith("404", first.ResponseStatus);
                Assert.Contains("gone", second.Body);
                Assert.Equal(2, server.Requests);
            }
        }

        [Fact]
        public async Task AFetchWithNoAnswerThrowsTheWebException()
        {
            string url;
            using (var server = new LocalServer()) url = server.Url("closed");
            await Assert.ThrowsAsync<System.Net.WebException>(() => SeoToolsFetcher.FetchAsync(url, CancellationToken.None));
        }

        static async Task<object> OnPage(Func<string, Task<object>> function)
        {
            using (var server = new LocalServer().Page("page", Page))
                return await function(server.Url("page"));
        }

        [Fact]
        public async Task AlnTextDensityRanksTheWordsOfThePage()
        {
            var density = (object[,])await OnPage(url => SeoToolsFunctions.AlnTextDensity(url, 1, 1, 1, CancellationToken.None));
            Assert.Equal(new object[] { "alpha", 3L, 0.2 }, new[] { density[0, 0], density[0, 1], density[0, 2] });
            Assert.Equal(9, density.GetLength(0));
        }

        [Theory]
        [InlineData("", 3)]
        [InlineData("internal", 1)]
        [InlineData("external", 2)]
        public async Task AlnLinkCountCountsTheLinksOfItsType(string type, int count)
        {
            Assert.Equal(count, await OnPage(url => SeoToolsFunctions.AlnLinkCount(url, type, false, CancellationToken.None)));
        }

        // The page has 276 bytes, 76 of them text.
        [Fact]
        public async Task AlnHtmlTextSizeIsThePagesBytes() =>
            Assert.Equal(276, await OnPage(url => SeoToolsFunctions.AlnHtmlTextSize(url, CancellationToken.None)));

        [Fact]
        public async Task AlnHtmlTextSizeDifferenceIsTheMarkupBytes() =>
            Assert.Equal(200, await OnPage(url => SeoToolsFunctions.AlnHtmlTextSizeDifference(url, CancellationToken.None)));

        [Fact]
        public async Task AlnHtmlTextRatioIsTextToMarkup() =>
            Assert.Equal(0.38, (double)await OnPage(url => SeoToolsFunctions.AlnHtmlTextRatio(url, CancellationToken.None)), 6);

        [Fact]
        public async Task AlnEncodingIsTheEncodingsWebName() =>
            Assert.Equal("utf-8", await OnPage(url => SeoToolsFunctions.AlnEncoding(url, CancellationToken.None)));
    }
}
