using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;
using Google.Api.Ads.Common.Lib;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using ResultCell = SeoTools.UI.TaskPaneWizard.ResultCell;

namespace SeoTools.GoogleAdwords.Functions
{
    /// <summary>
    /// Builds one keyword-ideas request at construction. Each GetResult call sends it and turns the
    /// returned page into a grid of cells, one column per selected feature.
    /// </summary>
    public class KeywordIdeas
    {
        private readonly bool isFirstRun;
        private readonly PageCursor pageCursor;
        private readonly RequestThrottlingDevice requestThrottlingDevice;

        private readonly List<ResultCell> result;
        private readonly string[] selectedFeaturesTypes;
        private readonly TargetingIdeaService targetingIdeaService;
        private readonly TargetingIdeaSelector targetingSelector;

        public KeywordIdeas(AdsUser user,
            IEnumerable<AdwordsManager.AdwordsLocation> locations,
            IEnumerable<AdwordsManager.AdwordsLanguage> languages,
            string keyword,
            long? locationId,
            long? languageId,
            string selectedFeatures,
            bool isFirstRun,
            int numberOfIdeas,
            PageCursor pageCursor = null,
            RequestThrottlingDevice requestThrottlingDevice = null)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));
            if (locations == null)
                throw new ArgumentNullException(nameof(locations));
            if (languages == null)
                throw new ArgumentNullException(nameof(languages));

            this.isFirstRun = isFirstRun;
            this.pageCursor = pageCursor;
            this.requestThrottlingDevice = requestThrottlingDevice;

            targetingIdeaService =
                (TargetingIdeaService) user.GetService(AdWordsService.v201809.TargetingIdeaService);
            var selector = new TargetingIdeaSelector();

            selector.requestType = RequestType.IDEAS;
            selector.ideaType = IdeaType.KEYWORD;
            targetingSelector = selector;

            var attributeTypes = new List<AttributeType>();

            // Empty entries are dropped and duplicates removed. Distinct is case-sensitive while
            // keys are lowercased below, so "kap,KAP" still gives two columns. Unknown keys add
            // neither a column nor an attribute. A null string throws here.
            selectedFeaturesTypes = new Regex(",").Split(selectedFeatures)
                .Where(f => f.Length > 0)
                .Distinct()
                .ToArray();

            result = new List<ResultCell>();

            // The order of selectedFeaturesTypes sets the column order. ParseResult walks the same
            // array, so the header and data cells line up.
            foreach (var featureType in selectedFeaturesTypes)
            {
                var key = featureType.ToLower();

                if (key == "kap")
                {
                    attributeTypes.Add(AttributeType.KEYWORD_TEXT);
                    result.Add(new ResultCell("Keyword Text"));
                }
                else if (key == "bs")
                {
                    attributeTypes.Add(AttributeType.SEARCH_VOLUME);
                    result.Add(new ResultCell("Monthly search average"));
                }
                else if (key == "cmpt")
                {
                    attributeTypes.Add(AttributeType.COMPETITION);
                    result.Add(new ResultCell("Keyword Competition"));
                }
                else if (key == "avms")
                {
                    for (var j = 1; j <= 12; j++)
                    {
                        // These are 12 header cells. j = 1 is the month before the current one and
                        // j = 12 is twelve months back. They match the 12 cells written for this
                        // key in ParseResult.
                        result.Add(new ResultCell(DateTime.Now.AddMonths(-j)){NumberFormat = "mmmm YYYY"});
                    }
                    attributeTypes.Add(AttributeType.TARGETED_MONTHLY_SEARCHES);
                }
                else if (key == "gur")
                {
                    attributeTypes.Add(AttributeType.EXTRACTED_FROM_WEBPAGE);
                    result.Add(new ResultCell("To Url"));
                }
            }

            selector.requestedAttributeTypes = attributeTypes.ToArray();

            var searchParameters = new List<SearchParameter>();

            Uri uri;
            // An absolute URI asks for ideas related to that page. Any other text is sent as a
            // query.
            if (Uri.TryCreate(keyword, UriKind.Absolute, out uri))
            {
                var relatedToUrlSearchParameter = new RelatedToUrlSearchParameter();
                relatedToUrlSearchParameter.urls = new[] {keyword};
                searchParameters.Add(relatedToUrlSearchParameter);
            }
            else
            {
                // Related to query search parameter.
                var relatedToQuerySearchParameter = new RelatedToQuerySearchParameter();
                relatedToQuerySearchParameter.queries = new[] {keyword};
                searchParameters.Add(relatedToQuerySearchParameter);
            }

            // Location search parameter (optional).
            if (locationId.HasValue && locations.Any(l => l.Identifier == locationId))
            {
                var locationSearchParameter = new LocationSearchParameter
                {
                    locations = new[]
                    {
                        new Location
                        {
                            id = locationId.Value
                        },
                    }
                };
                searchParameters.Add(locationSearchParameter);

            }
            // Language search parameter (optional).
            if (languageId.HasValue && languages.Any(l => l.Identifier == languageId))
            {
                var languageSearchParameter = new LanguageSearchParameter
                {
                    languages = new[]
                    {
                        new Language
                        {
                            id = languageId.Value
                        }
                    }
                };

                searchParameters.Add(languageSearchParameter);
            }

            selector.searchParameters = searchParameters.ToArray();

            Paging paging;
            if (pageCursor != null)
            {
                // Take is assigned before NextSkip and NextTake are read for the paging window.
                pageCursor.Take = numberOfIdeas;
                paging = new Paging
                {
                    startIndex = pageCursor.NextSkip,
                    numberResults = pageCursor.NextTake
                };
                // Any page after the first counts as a first run, and the header row is emitted
                // only when isFirstRun is false, so later pages carry no header.
                this.isFirstRun = this.isFirstRun || pageCursor.Page > 0;
            }
            else
            {
                // Without a cursor, the request always starts at index 0 and asks for
                // numberOfIdeas results.
                paging = new Paging
                {
                    startIndex = 0,
                    numberResults = numberOfIdeas
                };
            }

            selector.paging = paging;
        }

        public ResultCell[,] GetResult()
        {
            // Throttling wraps only the service call; parsing runs outside it.
            var page = requestThrottlingDevice != null
                ? requestThrottlingDevice.Run(FetchResult)
                : FetchResult();

            return ParseResult(page);
        }

        public Task<ResultCell[,]> GetResultAsync()
        {
            return GetResultAsync(CancellationToken.None);
        }

        public async Task<ResultCell[,]> GetResultAsync(CancellationToken cancelToken)
        {
            var page = requestThrottlingDevice != null
                ? await requestThrottlingDevice.RunAsync(() => FetchResultAsync(cancelToken))
                : await FetchResultAsync(cancelToken);

            return ParseResult(page);
        }

        private async Task<TargetingIdeaPage> FetchResultAsync(CancellationToken cancelToken)
        {
            // The blocking service call is run through the async helper with the cancellation
            // token.
            return await AsyncUtils.SyncToAsyncWithCancellation(FetchResult, cancelToken);
        }

        private ResultCell[,] ParseResult(TargetingIdeaPage page)
        {
            if (pageCursor != null)
            {
                // The service's total count is stored even when this page is empty.
                pageCursor.AvaliableRows = new int?(page.totalNumEntries);
            }

            var rows = new List<ResultCell[]>();
            var count = result.Count;

            if (!isFirstRun)
            {
                var header = new ResultCell[count];
                var i = 0;
                foreach (var r in result)
                {
                    header[i++] = r;
                }

                rows.Add(header);
            }

            // With no entries, the grid holds only the header row, or nothing when the header is
            // suppressed.
            if (page.entries == null)
                return TaskPaneWizardUtils.ConvertToResultCellArray(rows);

            foreach (var targetingIdea in page.entries)
            {
                // count includes 12 columns for monthly volumes, so a row with only "avms" has 12
                // cells.
                var resultCells = new ResultCell[count];
                var j = 0;

                foreach (var featureType in selectedFeaturesTypes)
                {
                    var key = featureType.ToLower();
                    switch (key)
                    {
                        case "kap":
                            // If the attribute is absent, FirstOrDefault yields a null value.
                            resultCells[j] =
                                new ResultCell {Value = targetingIdea.data.Where(
                                                       t => t.key == AttributeType.KEYWORD_TEXT)
                                                   .Select(t => ((StringAttribute) (t.value)).value)
                                                   .FirstOrDefault()};
                            break;

                        case "bs":
                            // Unlike the text column, a missing volume shows as 0, the default for
                            // long.
                            resultCells[j] = new ResultCell
                            {
                                Value =
                                        targetingIdea.data.Where(
                                            t => t.key == AttributeType.SEARCH_VOLUME).Select(
                                            t => ((LongAttribute)(t.value)).value).FirstOrDefault()
                            };
                            break;

                        case "cmpt":
                            // A missing competition value shows as 0.
                            resultCells[j] = new ResultCell
                            {
                                Value = targetingIdea.data.Where(
                                        t => t.key == AttributeType.COMPETITION).Select(
                                        t => ((DoubleAttribute)(t.value)).value).FirstOrDefault()
                                };
                            break;

                        case "avms":
                            // Display monthly search volumes.
                            var monthlySearchVolume =
                                targetingIdea.data.Where(t => t.key == AttributeType.TARGETED_MONTHLY_SEARCHES).Select(
                                    t => ((MonthlySearchVolumeAttribute)(t.value))).FirstOrDefault();

                            if (monthlySearchVolume != null && monthlySearchVolume.value.Length == 12)
                            {
                                for (var i = 0; i < 12; i++)
                                {
                                    var searchVolume = monthlySearchVolume.value[i];
                                    // A month without a count gets the configured error value, not
                                    // 0.
                                    if (searchVolume.countSpecified)
                                        resultCells[j + i] = new ResultCell {Value = searchVolume.count};
                                    else
                                        resultCells[j + i] = new ResultCell {Value = SeoToolsConfig.ERROR_VALUE_NOT_FOUND};
                                }
                            }

                            // The monthly volumes take 12 columns: j moves by 11 here and by 1
                            // below. If the attribute is missing or has other than 12 entries,
                            // those 12 cells stay null.
                            j += 11;
                            break;

                        case "gur":
                            var webpage = targetingIdea.data.Where(
                                    t => t.key == AttributeType.EXTRACTED_FROM_WEBPAGE).Select(
                                    t => ((WebpageDescriptorAttribute)(t.value)).value).FirstOrDefault();

                            // When no source page came back, the cell holds fixed placeholder
                            // text.
                            resultCells[j] = new ResultCell
                            {
                                Value = webpage != null ? webpage.url : "<Unable to fetch url>"
                            };
                            break;

                        default:
                            continue;
                    }

                    j++;
                }

                if (pageCursor != null)
                {
                    // The cursor counts rows only for entries actually returned.
                    pageCursor.FetchedRows++;
                }

                rows.Add(resultCells);
            }

            return TaskPaneWizardUtils.ConvertToResultCellArray(rows);
        }

        private TargetingIdeaPage FetchResult()
        {
            return targetingIdeaService.get(targetingSelector);
        }
    }
}
