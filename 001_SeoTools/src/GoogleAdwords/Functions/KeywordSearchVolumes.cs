using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using static SeoTools.GoogleAdwords.AdwordsManager;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;
using Google.Api.Ads.Common.Lib;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.GoogleAdwords.Functions
{
    /// <summary>
    /// Builds one keyword-ideas STATS request from newline-separated keywords and comma-separated
    /// column options, and lays the reply out as a table with one row per keyword and optionally a
    /// header row.
    /// </summary>
    public class KeywordSearchVolumes
    {
        public KeywordSearchVolumes(AdsUser user, IEnumerable<AdwordsLocation> locations, IEnumerable<AdwordsLanguage> languages, string keywords, long? locId, long? langId, bool googleSearchOnly, string options, bool aggregate, RequestThrottlingDevice requestDevice = null)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            if (locations == null)
            {
                throw new ArgumentNullException(nameof(locations));
            }
            if (languages == null)
            {
                throw new ArgumentNullException(nameof(languages));
            }
            this.aggregate = aggregate;
            adwordsDevice = requestDevice;
            // Keywords are split on CRLF only, trimmed, with blanks and exact duplicates dropped.
            // Their order fixes the order of the result rows.
            this.keywords = Regex.Split(keywords, "\r\n").Select(a => a.Trim()).Where(a => a.Length>0).Distinct().ToArray();
            // Options differing only in case survive Distinct and each get a column. Unrecognised
            // options get no column at all.
            xOptions = Regex.Split(options, ",\\s*").Where(a => a.Length > 0).Distinct().ToArray();
            targetingService = (TargetingIdeaService) user.GetService(AdWordsService.v201809.TargetingIdeaService);
            selector = new TargetingIdeaSelector();
            selector.requestType = RequestType.STATS;
            selector.ideaType = IdeaType.KEYWORD;
            var attributes = new List<AttributeType>();
            resultOptions = new List<ResultCell>();

            foreach (var word in xOptions)
            {
                var option = word.ToLower();
                if (option == "keyword")
                {
                    resultOptions.Add(new ResultCell("Keyword"));
                }
                if (option == "competition")
                {
                    resultOptions.Add(new ResultCell("Competition"));
                    attributes.Add(AttributeType.COMPETITION);
                }
                if (option == "search volume")
                {
                    resultOptions.Add(new ResultCell("Search Volume"));
                    attributes.Add(AttributeType.SEARCH_VOLUME);
                    // PopulateResult finds each keyword's entry by this attribute.
                    attributes.Add(AttributeType.KEYWORD_TEXT);
                }
                if (option == "monthly search volumes")
                {
                    // This gives twelve header columns, newest first. A run in month M labels them
                    // M-1 down to M-12 as yyyyMM.
                    for (int month = 1; month <= 12; month++)
                    {
                        resultOptions.Add(new ResultCell(DateTime.Now.AddMonths(-month)) { NumberFormat = "yyyyMM" });
                    }
                    attributes.Add(AttributeType.TARGETED_MONTHLY_SEARCHES);
                }
            }

            if (!attributes.Contains(AttributeType.KEYWORD_TEXT))
            {
                attributes.Add(AttributeType.KEYWORD_TEXT);
            }
            selector.requestedAttributeTypes = attributes.ToArray();


            var sparameters = new List<SearchParameter>();

            var relatedToQuerySearchParameter = new RelatedToQuerySearchParameter() { queries = this.keywords };
            sparameters.Add(relatedToQuerySearchParameter);

            // A location id that is not in the supplied list is dropped without error, and the
            // request then has no location filter.
            if (locId.HasValue && locations.Any(a=>a.Identifier==locId))
            {
                var parameter = new LocationSearchParameter();
                parameter.locations = new[] { new Location() { id = locId.Value } };
                sparameters.Add(parameter);
            }

            if (langId.HasValue && languages.Any(a => a.Identifier == langId))
            {
                var parameter = new LanguageSearchParameter();
                parameter.languages = new[] { new Language() { id = langId.Value } };
                sparameters.Add(parameter);
            }

            if (googleSearchOnly)
            {
                sparameters.Add(new NetworkSearchParameter()
                {
                    networkSetting =
                        new NetworkSetting()
                        {
                            targetGoogleSearch = true,
                            targetSearchNetwork = false,
                            targetContentNetwork = false,
                            targetPartnerSearchNetwork = false
                        }
                });
            }

            selector.searchParameters = sparameters.ToArray();
            var paging = new Paging();
            paging.startIndex = 0;
            // The page size equals the keyword count and only this first page is ever fetched.
            paging.numberResults = this.keywords.Length;
            selector.paging = paging;
        }

        public ResultCell[,] GetResult()
        {
            // When a throttling device is given, it runs the request; otherwise the service is
            // called directly.
            var page = adwordsDevice!=null?adwordsDevice.Run(GetResultPage):targetingService.get(selector);
            return PopulateResult(page);
        }

        public Task<ResultCell[,]> GetResultAsync()
        {
            return GetResultAsync(CancellationToken.None);
        }

        public async Task<ResultCell[,]> GetResultAsync(CancellationToken cancelToken)
        {
            var page = adwordsDevice != null ? await adwordsDevice.RunAsync(() => GetResultPageAsync(cancelToken)) : await GetResultPageAsync(cancelToken);
            return PopulateResult(page);
        }

        private async Task<TargetingIdeaPage> GetResultPageAsync(CancellationToken cancelToken)
        {
            // The synchronous service call is wrapped so that it can be awaited with a
            // cancellation token.
            var resultTask = SeoTools.Utils.AsyncUtils.SyncToAsyncWithCancellation(GetResultPageSync, cancelToken);
            return await resultTask;
        }

        private ResultCell[,] PopulateResult(TargetingIdeaPage page)
        {
            // Rows are the keywords plus a header row unless aggregating. For example, 3 keywords
            // without aggregate give 4 rows.
            ResultCell[,] result = new ResultCell[keywords.Length + (aggregate?0:1), resultOptions.Count];
            var resultIdx = 0;
            if (!aggregate)
            {
                int col = 0;
                foreach (var resultOption in resultOptions)
                {
                    result[resultIdx, col++] = resultOption;
                }
                resultIdx++;
            }
            // With no entries, the data rows stay filled with nulls and only the header, if any,
            // is set.
            if (page.entries == null)
            {
                return result;
            }
            foreach (var keyword in keywords)
            {
                // The match is an exact, case-sensitive comparison against the trimmed keyword.
                var found = page.entries.Any(a => a.data.Any(b => b.key == AttributeType.KEYWORD_TEXT && ((StringAttribute) b.value).value.Equals(keyword)));
                var idea = found
                    ? page.entries.FirstOrDefault(a => a.data.Any(b => b.key == AttributeType.KEYWORD_TEXT && ((StringAttribute) b.value).value.Equals(keyword)))
                    : null;
                var counter = 0;
                foreach (var word in xOptions)
                {
                    var option = word.ToLower();
                    if (option == "keyword")
                    {
                        // Subtracting the header offset maps this row back to its keyword.
                        result[resultIdx, counter] = new ResultCell() { Value = keywords[resultIdx - (aggregate ? 0 : 1)] };
                    }
                    else if (option == "competition")
                    {
                        result[resultIdx, counter] = new ResultCell()
                        {
                            Value = found
                                ? idea.data.Where(a => a.key == AttributeType.COMPETITION).Select(a => ((DoubleAttribute) a.value).value).FirstOrDefault()
                                : 0d
                        };
                    }
                    else if (option == "search volume")
                    {
                        result[resultIdx, counter] = new ResultCell()
                        {
                            Value = found
                                ? idea.data.Where(a => a.key == AttributeType.SEARCH_VOLUME).Select(a => ((LongAttribute) a.value).value).FirstOrDefault()
                                : 0L
                        };
                    }
                    else if (option == "monthly search volumes")
                    {
                        var monthlyVolumeAttribute = found
                            ? idea.data.Where(a => a.key == AttributeType.TARGETED_MONTHLY_SEARCHES).Select(a => (MonthlySearchVolumeAttribute) a.value).FirstOrDefault()
                            : null;
                        for (int month = 0; month < 12; month++)
                        {
                            // The figures are used only if exactly twelve months came back, taken
                            // in array order under the month headers. Otherwise all twelve cells
                            // are 0.
                            if (monthlyVolumeAttribute != null && monthlyVolumeAttribute.value.Length == 12)
                            {
                                var monthlyVolume = monthlyVolumeAttribute.value[month];
                                // A month without a count is shown as 0.
                                result[resultIdx, counter] = new ResultCell() { Value = monthlyVolume.countSpecified ? monthlyVolume.count : 0L };
                            }
                            else
                            {
                                result[resultIdx, counter] = new ResultCell() { Value = 0 };
                            }
                            counter++;
                        }
                        // This cancels out the shared increment below, because the loop above has
                        // already moved past its twelve columns.
                        counter--;
                    }
                    else
                    {
                        continue;
                    }
                    counter++;
                }
                resultIdx++;
            }

            return result;
        }

        private TargetingIdeaPage GetResultPage()
        {
            return targetingService.get(selector);
        }

        private TargetingIdeaPage GetResultPageSync()
        {
            return targetingService.get(selector);
        }

        private readonly bool aggregate;
        private readonly RequestThrottlingDevice adwordsDevice;
        private readonly string[] keywords;
        private readonly string[] xOptions;
        private readonly TargetingIdeaService targetingService;
        private readonly TargetingIdeaSelector selector;
        private readonly List<ResultCell> resultOptions;
    }
}
