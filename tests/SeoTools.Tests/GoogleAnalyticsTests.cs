using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Google.Apis.Analytics.v3;
using Google.Apis.Analytics.v3.Data;
using SeoTools.GoogleAnalytics;
using Xunit;

namespace SeoTools.Tests
{
    // The Google Analytics functions (F11) against the plain stand-in of the v3 service, behind the licence check.
    [Collection("AddIn")]
    public class GoogleAnalyticsTests
    {
        // Signs in with a stored refresh token; the account "Shop" has the property "Web" with the view 42.
        static async Task SignIn(Func<object, object> respond)
        {
            SeoToolsSettings.Instance.GoogleAnalyticsRefreshToken = "stored";
            SeoToolsSettings.Instance.GetRoot().Element("GoogleAnalytics").SetAttributeValue("StayAuthenticated", "true");
            var accounts = new AccountSummaries { Items = new[] { new AccountSummary { Id = "7", Name = "Shop", WebProperties = new[] {
                new WebPropertySummary { Id = "UA-7-1", Name = "Web", Profiles = new[] { new ProfileSummary { Id = "42" } } } } } } };
            AnalyticsService.Respond = request => request is ManagementResource.AccountSummariesResource.ListRequest ? accounts : respond(request);
            await GAManager.Instance.LoadAccountAsync(CancellationToken.None);
        }

        static object[] Row(object[,] grid, int row) => Enumerable.Range(0, grid.GetLength(1)).Select(c => grid[row, c]).ToArray();

        // The report comes in pages of 1000 rows up to maxResults; the header row stands above the first page only.
        [Fact]
        public async Task GaDataPagesThroughTheReport()
        {
            var requests = new List<DataResource.GaResource.GetRequest>();
            await SignIn(request =>
            {
                var r = (DataResource.GaResource.GetRequest)request;
                requests.Add(r);
                return new GaData
                {
                    TotalResults = 5000,
                    ColumnHeaders = new[] { new GaData.ColumnHeadersData { Name = "ga:date" }, new GaData.ColumnHeadersData { Name = "ga:sessions" } },
                    Rows = Enumerable.Range(r.StartIndex.Value, r.MaxResults.Value).Select(i => (IList<string>)new[] { "day" + i, i.ToString() }).ToList()
                };
            });

            var grid = (object[,])await SeoToolsFunctions.GaData("Shop", "Web", "2020-01-01", "2020-01-31", "ga:date", "", "ga:sessions", "ga:country==NL", 1500, false, true, "");

            Assert.Equal(new[] { (1, 1000), (1001, 500) }, requests.Select(r => (r.StartIndex.Value, r.MaxResults.Value)));
            Assert.Equal(new[] { "ga:42", "2020-01-01", "2020-01-31", "ga:sessions", "ga:date", null, "ga:country==NL" },
                new[] { requests[1].Ids, requests[1].StartDate, requests[1].EndDate, requests[1].Metrics, requests[1].Dimensions, requests[1].Segment, requests[1].Filters });
            Assert.Equal(1501, grid.GetLength(0));
            Assert.Equal(new object[] { "ga:date", "ga:sessions" }, Row(grid, 0));
            Assert.Equal(new object[] { "day1", 1L }, Row(grid, 1));
            Assert.Equal(new object[] { "day1500", 1500L }, Row(grid, 1500));
        }

        [Fact]
        public async Task CustomMetricsComeBackAsAGrid()
        {
            ManagementResource.CustomMetricsResource.ListRequest sent = null;
            await SignIn(request =>
            {
                sent = (ManagementResource.CustomMetricsResource.ListRequest)request;
                return new CustomMetrics { Items = new[] { new CustomMetric { Id = "ga:metric1", Name = "Revenue", Index = 1, Scope = "HIT", Type = "CURRENCY", Active = true } } };
            });

            var grid = (object[,])await SeoToolsFunctions.GaCustomMetricsData("7", "UA-7-1", false);

            Assert.Equal(("7", "UA-7-1"), (sent.AccountId, sent.WebPropertyId));
            Assert.Equal(new object[] { "Id", "Name", "Index", "Scope", "Type", "Active" }, Row(grid, 0));
            Assert.Equal(new object[] { "ga:metric1", "Revenue", 1, "HIT", "CURRENCY", true }, Row(grid, 1));
        }

        // A date that cannot be read fails before any request and gives the error rules' value.
        [Fact]
        public async Task ABadDateGivesTheErrorValue()
        {
            await SignIn(request => throw new InvalidOperationException("no request expected"));
            Assert.Equal(ExcelError.ExcelErrorValue, await SeoToolsFunctions.GaData("Shop", "Web", "not a date", "2020-01-31", "", "", "ga:sessions", "", 0, false, true, ""));
        }
    }
}
