using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Google.Api.Ads.AdWords.v201809;
using SeoTools.GoogleAdwords;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using Xunit;

namespace SeoTools.Tests
{
    // The Google Ads wizard against the plain stand-in of the AdWords v201809 service,
    // behind the pane's licence check.
    [Collection("AddIn")]
    public class GoogleTests
    {
        static async Task SignIn()
        {
            CustomerService.Respond = user => new[] { new Customer { customerId = 123, descriptiveName = "Shop" } };
            var settings = AdwordsManager.Instance.Settings;
            settings.DeveloperToken = "dev";
            settings.StayAuthenticated = true;
            settings.RefreshToken = "stored";
            await AdwordsManager.Instance.LoadAccount(false);
        }

        static TargetingIdeaPage Ideas(params (string text, long volume)[] ideas) => new TargetingIdeaPage
        {
            totalNumEntries = ideas.Length,
            entries = ideas.Select(i => new TargetingIdea
            {
                data = new[]
                {
                    new Type_AttributeMapEntry { key = AttributeType.KEYWORD_TEXT, value = new StringAttribute { value = i.text } },
                    new Type_AttributeMapEntry { key = AttributeType.SEARCH_VOLUME, value = new LongAttribute { value = i.volume } }
                }
            }).ToArray()
        };

        // A stored refresh token signs in without the dialog; the accounts come from the service.
        [Fact]
        public async Task SigningInWithTheStoredTokenLoadsTheAccounts()
        {
            await SignIn();
            Assert.True(AdwordsManager.Instance.IsAuthenticated);
            Assert.Equal("Shop", AdwordsManager.Instance.AuthenticatedUsername);
            Assert.Equal("123", AdwordsManager.Instance.Customers.Single().Identifier);
        }

        // The Campaigns view builds its parameters into a keyword-ideas request of the signed-in user.
        [Fact]
        public async Task TheCampaignsViewSendsItsParametersToTheService()
        {
            await SignIn();
            TargetingIdeaSelector sent = null;
            TargetingIdeaService.Respond = selector => { sent = selector; return Ideas(); };
            var view = new AdwordsWizard().GetViews().Single(v => v.Identifier == "CampaignListView");
            foreach (var parameter in view.Parameters) parameter.Reset();
            view.Parameters[0].SetValues(new object[] { "shoes" });
            view.Parameters[2].SetValues(new object[] { AdwordsManager.LANGUAGES[1].Identifier.ToString() });

            await view.GetResultAsync(view.GetValues(), true, null, CancellationToken.None);

            Assert.Equal(new[] { "shoes" }, sent.searchParameters.OfType<RelatedToQuerySearchParameter>().Single().queries);
            Assert.Equal(AdwordsManager.LANGUAGES[1].Identifier, sent.searchParameters.OfType<LanguageSearchParameter>().Single().languages.Single().id);
            Assert.Equal(RequestType.IDEAS, sent.requestType);
        }

        // The service's ideas come back as a grid with a header and go into the worksheet's cells.
        [Fact]
        public async Task KeywordIdeasFromTheServiceGoIntoCells()
        {
            await SignIn();
            TargetingIdeaService.Respond = selector => Ideas(("red shoes", 1000), ("blue shoes", 50));
            var grid = await AdwordsManager.Instance.GetKeywordIdeasAsync("shoes", null, null, "kap,bs", false, 10, CancellationToken.None, null);

            var app = (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;
            app.Workbooks.Add();
            SeoToolsUtils.InsertValues(app.Range["B2"], TaskPaneWizardUtils.ConvertToObjectArray(grid), 0);

            Assert.Equal(new object[] { "Keyword Text", "Monthly search average", "red shoes", 1000L, "blue shoes", 50L },
                new[] { "B2", "C2", "B3", "C3", "B4", "C4" }.Select(a => app.Range[a].Value).ToArray());
        }

        // Keyword volumes find each keyword's figures by its text, asked for even without the
        // search volume; an option they do not know gets no column. The service answers the
        // attributes asked for.
        [Fact]
        public async Task KeywordVolumesGiveTheFiguresOfEachKeyword()
        {
            await SignIn();
            TargetingIdeaService.Respond = selector => new TargetingIdeaPage
            {
                totalNumEntries = 1,
                entries = new[] { new TargetingIdea { data = selector.requestedAttributeTypes.Select(type => new Type_AttributeMapEntry
                {
                    key = type,
                    value = type == AttributeType.KEYWORD_TEXT ? (Attribute)new StringAttribute { value = "shoes" } : new DoubleAttribute { value = 0.5 }
                }).ToArray() } }
            };
            var grid = await AdwordsManager.Instance.GetKeywordSearchVolumesAsync("shoes", null, null, false, "keyword,size,competition", false, CancellationToken.None);

            Assert.Equal(new object[] { "Keyword", "Competition", "shoes", 0.5 }, new[] { grid[0, 0], grid[0, 1], grid[1, 0], grid[1, 1] }.Select(c => c.Value).ToArray());
        }
    }
}
