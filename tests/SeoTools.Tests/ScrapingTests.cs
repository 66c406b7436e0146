using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The scraping functions (XPath, regex, JSONPath), their task-pane workers found by name as the
    /// wizards find them, and the other functions of SeoToolsFunctions.ImageDomainAndJson,
    /// .RegexpHostAndRange and .WordCountAndXPath. All are gated, so they are called directly, as
    /// the execution handler calls them after a passed check.
    /// </summary>
    [Collection("AddIn")]
    public class ScrapingTests
    {
        const string Page = "<html><body><ul><li class=\"a\">One</li><li>Two &amp;  more</li></ul>" +
                            "<a href=\"/x\">X</a><a href=\"/y\">Y</a><p>Price: 10 EUR, price: 25 EUR</p></body></html>";
        const string Json = "{\"items\":[{\"name\":\"a\",\"n\":1},{\"name\":\"b\",\"n\":2}],\"meta\":{\"total\":2}}";

        static object[] Column(object cells) => cells is object[,] grid ? Enumerable.Range(0, grid.GetLength(0)).Select(i => grid[i, 0]).ToArray() : new[] { cells };

        static async Task<object> On(string body, Func<string, Task<object>> function, string contentType = "text/html; charset=utf-8")
        {
            using (var server = new LocalServer().Page("page", body, contentType))
                return await function(server.Url("page"));
        }

        /// <summary>Calls the worker the way its wizard does: found by name, the token appended last.</summary>
        static async Task<object> Worker(string name, params object[] values) =>
            await (Task<object[,]>)typeof(SeoToolsFunctions).GetMethod(name).Invoke(null, ArrayUtils.Append(values, (object)CancellationToken.None));

        [Theory]
        [InlineData("XPathOnUrl")]
        [InlineData("RegexpFindOnUrl")]
        [InlineData("JsonPathOnUrl")]
        [InlineData("ImageProperties")]
        [InlineData("GetIpPrefixAsync")]
        [InlineData("IsDomainRegistered")]
        [InlineData("CountTextOccurrencesInAsync")]
        [InlineData("ResolveHostName")]
        [InlineData("RangeTestUrl")]
        public void TheFunctionIsRegisteredBehindTheLicenceCheck(string name)
        {
            // While the licence dialog is open a registered gated function answers "" without running;
            // an unregistered name would give #NAME?.
            SeoToolsUtils.LicenseDialogOpen = true;
            try { Assert.Equal("", AddInHost.Calculate(name)); }
            finally { SeoToolsUtils.LicenseDialogOpen = false; }
        }

        [Theory]
        [InlineData("//li", null, null, new object[] { "One", "Two & more" })]
        [InlineData("//a", "href", "text", new object[] { "/x", "/y" })]
        [InlineData("//li", null, "html", new object[] { "<li class=\"a\">One</li>", "<li>Two &amp;  more</li>" })]
        [InlineData("count(//a)", null, "text", new object[] { "2" })]
        [InlineData("//table", null, "text", new object[] { "" })]
        [InlineData("//li[", null, "text", new object[] { ExcelError.ExcelErrorValue })]
        public async Task XPathOnUrlGivesOneCellPerNode(string xpath, string attribute, string mode, object[] cells)
        {
            Assert.Equal(cells, Column(await On(Page, url => SeoToolsFunctions.XPathOnUrl(url, xpath, attribute, null, mode))));
        }

        [Fact]
        public async Task TheXPathWorkerGivesTheFunctionsCells()
        {
            var cells = await On(Page, url => Worker("_XPathOnUrl", url, "//a", "href", null, "text"));
            Assert.Equal(new object[,] { { "/x" }, { "/y" } }, cells);
        }

        [Theory]
        [InlineData(@"price: (\d+) EUR", 1, false, new object[] { "10", "25" })]
        [InlineData(@"price: (\d+) EUR", 1, true, new object[] { "25" })]
        [InlineData(@"price: \d+", 0, false, new object[] { "Price: 10", "price: 25" })]
        [InlineData("nothing here", 0, false, new object[] { "" })]
        [InlineData("price: (", 0, false, new object[] { ExcelError.ExcelErrorValue })]
        public async Task RegexpFindOnUrlGivesTheGroupOfEachMatch(string pattern, int group, bool caseSensitive, object[] cells)
        {
            Assert.Equal(cells, Column(await On(Page, url => SeoToolsFunctions.RegexpFindOnUrl(url, pattern, group, null, caseSensitive))));
        }

        [Fact]
        public async Task TheRegexpWorkerGivesTheFunctionsCells()
        {
            var cells = await On(Page, url => Worker("_RegexpFindOnUrl", url, @"price: (\d+) EUR", 1, null, false));
            Assert.Equal(new object[,] { { "10" }, { "25" } }, cells);
        }

        [Theory]
        [InlineData("$.items[*].name", new object[] { "a", "b" })]
        [InlineData("$.meta.total", new object[] { "2" })]
        [InlineData("$.items[1]", new object[] { "{\"name\":\"b\",\"n\":2}" })]
        [InlineData("$.nothing", new object[] { "" })]
        [InlineData("$.items[", new object[] { ExcelError.ExcelErrorValue })]
        public async Task JsonPathOnUrlGivesOneCellPerValue(string path, object[] cells)
        {
            Assert.Equal(cells, Column(await On(Json, url => SeoToolsFunctions.JsonPathOnUrl(url, path, null), "application/json")));
        }

        [Fact]
        public async Task TheJsonPathWorkerGivesTheFunctionsCells()
        {
            var cells = await On(Json, url => Worker("_JsonPathOnUrl", url, "$.items[*].n", null), "application/json");
            Assert.Equal(new object[,] { { "1" }, { "2" } }, cells);
        }

        [Fact]
        public async Task TheGetTextWorkerGivesThePageBodyInOneCell()
        {
            Assert.Equal(new object[,] { { Page } }, await On(Page, url => Worker("_GetTextOnUrl", url, null)));
        }

        [Theory]
        [InlineData(true, true, 2)]     // the text of the page, case ignored
        [InlineData(false, false, 1)]   // the raw body, case kept
        public async Task CountTextOccurrencesCountsInTheTextOrTheBody(bool useHtmlText, bool ignoreCase, int count)
        {
            Assert.Equal(count, await On(Page, url => SeoToolsFunctions.CountTextOccurrencesInAsync(url, "Price:", useHtmlText, ignoreCase, CancellationToken.None)));
        }

        [Fact]
        public async Task WordCountOnUrlCountsTheWordsOfThePage()
        {
            // One Two & more X Y Price: 10 EUR, price: 25 EUR
            Assert.Equal(12, await On(Page, url => SeoToolsFunctions.WordCountOnUrl(url, CancellationToken.None)));
        }

        [Fact]
        public async Task RangeTestUrlFetchesEachSampleAndGivesTheMedianTime()
        {
            using (var server = new LocalServer().Page("page", Page))
            {
                Assert.IsType<long>(await SeoToolsFunctions.RangeTestUrl(server.Url("page"), 3, 1, CancellationToken.None));
                Assert.Equal(3, server.Requests);
            }
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.RangeTestUrl("", 3, 1, CancellationToken.None));
        }

        [Fact]
        public async Task ImagePropertiesGivesTheChosenFieldsWithOrWithoutHeaders()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            using (var bitmap = new Bitmap(3, 2))
                bitmap.Save(file, ImageFormat.Png);
            try
            {
                var url = new Uri(file).AbsoluteUri;
                Assert.Equal(new object[,] { { "Width", "Height", "FileType" }, { 3, 2, "png" } }, await SeoToolsFunctions.ImageProperties(url, "Width,Height,FileType", false, CancellationToken.None));
                Assert.Equal(new object[,] { { 3 } }, await SeoToolsFunctions.ImageProperties(url, "width", true, CancellationToken.None));
                Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.ImageProperties(url, "Colour", true, CancellationToken.None));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task ResolveHostNameGivesTheNameOfAnAddressAndItsErrorAsText()
        {
            Assert.Equal("localhost", await SeoToolsFunctions.ResolveHostName("127.0.0.1", CancellationToken.None));
            Assert.Equal("Error: Missing required 'url' argument.", await SeoToolsFunctions.ResolveHostName("", CancellationToken.None));
        }

        // Their argument names and lookups are hidden strings that the stand-in does not decode, so
        // only the missing-argument error is followed here.
        [Fact]
        public async Task TheIpPrefixAndDomainFunctionsGiveAnErrorForAMissingArgument()
        {
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.GetIpPrefixAsync("", CancellationToken.None));
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.IsDomainRegistered("", CancellationToken.None));
        }

        [Fact]
        public async Task CsQueryOnUrlMatchesNothingOrAMalformedSelectorWithItsOwnResultsAndItsWorkerGivesTheSameCells()
        {
            const string page = "<html><body><ul><li class='x'>one</li><li class='y'>two</li></ul></body></html>";
            Assert.Equal("", await On(page, url => SeoToolsFunctions.CsQueryOnUrl(url, "table td", null, null, null)));
            Assert.Equal(ExcelError.ExcelErrorValue, await On(page, url => SeoToolsFunctions.CsQueryOnUrl(url, "li[", null, null, null)));
            var cells = await On(page, url => Worker("_CsQueryOnUrl", url, "li", "class", null, null));
            Assert.Equal(new object[] { "x", "y" }, Column(cells));
        }
    }
}
