using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using SeoTools.Spider;
using SeoTools.Spider.Columns;
using SeoTools.Spider.Columns.Http;
using SeoTools.Spider.Columns.Seo;
using SeoTools.Spider.Columns.Url;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The spider behind its licence check: settings as the configure window returns them, then
    /// the code Run calls after the check (Prepare, then the crawl its progress window runs).
    /// </summary>
    [Collection("AddIn")]
    public class SpiderTests
    {
        static LocalServer Site()
        {
            var server = new LocalServer();
            return server
                .Page("", "<html><head><title>Home</title></head><body><a href=\"/a\">A</a><a href=\"/b\" rel=\"nofollow\">B</a>" +
                          $"<a href=\"http://localhost:{server.Port}/ext\">out</a><a href=\"img\">img</a></body></html>")
                .Page("a", "<html><head><base href=\"sub/\"><title>Page A</title></head><body><a href=\"/c\">C</a></body></html>")
                .Page("b", "<html><head><title>Page B</title></head><body><a href=\"/\">home</a></body></html>")
                .Page("c", "<html><head><title>Page C</title></head><body></body></html>")
                .Page("ext", "<html><head><title>Ext</title></head></html>")
                .Page("img", "PNG", contentType: "image/png");
        }

        static int _reports;

        static SpiderSettings Settings(SpiderMode mode, params Column[] columns)
        {
            var settings = new SpiderSettings { CurrentMode = mode, ReportName = "Spider" + Interlocked.Increment(ref _reports) };
            settings.SelectedColumns.AddRange(columns.Length > 0 ? columns : new Column[] { new UrlColumn(), new HtmlTitleColumn() });
            return settings;
        }

        static Application Excel => (Application)ExcelDnaUtil.Application;

        /// <summary>Runs the crawl and returns the rows of its report sheet (the header first).</summary>
        static async Task<List<object[]>> Crawl(SpiderSettings settings)
        {
            var spider = new Spider.Spider(settings);
            spider.Prepare();
            await spider.Crawl(CancellationToken.None, new Progress<ProgressWithStats<SpiderProgress>>());

            var report = (Worksheet)Excel.ActiveWorkbook.Worksheets[settings.ReportName];
            var rows = new List<object[]>();
            for (int r = 1; ((Range)report.Cells[r, 1]).Value != null; r++)
                rows.Add(Enumerable.Range(1, settings.SelectedColumns.Count).Select(c => (object)((Range)report.Cells[r, c]).Value).ToArray());
            return rows;
        }

        static string[] Urls(List<object[]> rows, LocalServer server) =>
            rows.Skip(1).Select(r => ((string)r[0]).Substring(server.BaseUrl.Length - 1)).OrderBy(u => u).ToArray();

        [Fact]
        public async Task SpiderModeCrawlsFromTheStartPageAndWritesOneRowPerPage()
        {
            using (var server = Site())
            {
                var settings = Settings(SpiderMode.Spider, new UrlColumn(), new HtmlTitleColumn(), new HttpStatusColumn(), new UrlLevelColumn(), new UrlErrorColumn());
                settings.Url = server.BaseUrl;
                var rows = await Crawl(settings);

                Assert.Equal(new object[] { "Url", "HtmlTitle", "HttpStatus", "Url.Level", "Url.Error" }, rows[0]);
                Assert.Equal(new[] { "/", "/a", "/b", "/img" }, Urls(rows, server));
                var home = rows.Single(r => (string)r[0] == server.BaseUrl);
                Assert.Equal(new object[] { "Home", "200 OK", 0 }, new[] { home[1], ((string)home[2]).Trim(), Convert.ToInt32(home[3]) });
                Assert.Equal("Page A", rows.Single(r => (string)r[0] == server.Url("a"))[1]);
                // The image cannot be read as a page: its fetch fails and its row carries the error.
                var img = rows.Single(r => (string)r[0] == server.Url("img"));
                Assert.Equal(-2146826273, img[1]); // #VALUE!
                Assert.False(string.IsNullOrEmpty((string)img[4]));
            }
        }

        [Fact]
        public async Task ListModeReadsTheUrlsOfATextFileAndFollowsNoLinks()
        {
            using (var server = Site())
            {
                var list = Path.GetTempFileName();
                File.WriteAllLines(list, new[] { server.Url("a"), "", "not a url", server.Url("c"), server.Url("a") });
                var settings = Settings(SpiderMode.List);
                settings.ListPath = list;
                var rows = await Crawl(settings);

                Assert.Equal(new object[] { "Url", "HtmlTitle" }, rows[0]);
                Assert.Equal(new[] { "/a", "/c" }, Urls(rows, server));
                Assert.Equal("Page C", rows.Single(r => (string)r[0] == server.Url("c"))[1]);
            }
        }

        [Fact]
        public async Task WorkbookModeReadsTheUrlsOfWorksheetCells()
        {
            using (var server = Site())
            {
                var input = (Worksheet)Excel.ActiveWorkbook.Worksheets.Add();
                input.Name = "SpiderUrls";
                ((Range)input.Cells[1, 1]).Value = server.Url("b");
                ((Range)input.Cells[2, 1]).Value = server.Url("c");
                var settings = Settings(SpiderMode.Workbook);
                settings.WorkbookAddress = "SpiderUrls!A1:A2";
                var rows = await Crawl(settings);

                Assert.Equal(new[] { "/b", "/c" }, Urls(rows, server));
                Assert.Equal("Page B", rows.Single(r => (string)r[0] == server.Url("b"))[1]);
            }
        }

        [Theory]
        [InlineData(2, null, false, null, null, "/ /a /b /c /img")]       // depth 2 reaches the page linked from /a (its relative base is passed over)
        [InlineData(1, 3, false, null, null, "/ /a /b")]                 // at most 3 URLs are found
        [InlineData(1, null, false, "/(a|img)$", null, "/ /a /img")]     // only links matching an include filter
        [InlineData(1, null, false, null, "/(a|img)$", "/ /b")]          // links matching an exclude filter are dropped
        [InlineData(1, null, true, null, null, "/ /a /b /ext /img")]     // external links followed when not ignored
        public async Task TheCrawlKeepsToItsLimitsAndFilters(int depth, int? total, bool followExternal, string include, string exclude, string expected)
        {
            using (var server = Site())
            {
                var settings = Settings(SpiderMode.Spider, new UrlColumn());
                settings.Url = server.BaseUrl;
                settings.SearchDepth = depth;
                settings.SearchTotal = total;
                settings.IgnoreExternalLinks = !followExternal;
                settings.IncludeFilters = include == null ? null : new List<Filter> { new Filter { Expr = include } };
                settings.ExcludeFilters = exclude == null ? null : new List<Filter> { new Filter { Expr = exclude } };
                var rows = await Crawl(settings);

                Assert.Equal(expected, string.Join(" ", rows.Skip(1).Select(r => new Uri((string)r[0]).AbsolutePath).OrderBy(u => u)));
            }
        }
    }
}
