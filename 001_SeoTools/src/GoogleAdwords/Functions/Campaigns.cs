using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Google.Api.Ads.AdWords.Headers;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;
using Google.Api.Ads.Common.Lib;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.GoogleAdwords.Functions
{
    /// <summary>
    /// Builds one campaign query in the constructor. Each GetResult call sends that same query and
    /// returns the page as spreadsheet cells.
    /// </summary>
    public class Campaigns
    {
        private readonly Dictionary<string, AdwordsManager.ResultField> _resultFields;
        private readonly bool _continue;
        private readonly PageCursor _pageCursor;
        private readonly RequestThrottlingDevice _device;
        private readonly List<string> _colNames;
        private readonly List<string> _fieldNames;
        private readonly CampaignService _сampaignSrv;
        private readonly Selector _selector;

        /// <summary>
        /// Throws ArgumentNullException when user or resultFields is null. All other inputs are
        /// only read here.
        /// </summary>
        public Campaigns(AdsUser user, Dictionary<string, AdwordsManager.ResultField> resultFields, string clientCustomer, string predicateValue, string fields, DateTime dateFrom, DateTime dateTo, bool @continue, int take, PageCursor cursor = default(PageCursor), RequestThrottlingDevice device = default (RequestThrottlingDevice))
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (resultFields == null)
            {
                throw new ArgumentNullException(nameof(resultFields));
            }

            _continue = @continue;
            _pageCursor = cursor;
            _device = device;

            // Empty pieces and repeated names are dropped, so each requested field gives at most
            // one column.
            var arrFields = new Regex("FIELD_SEPARATOR_PATTERN").Split(fields).Where(s => s.Length > 0).Distinct().ToArray();

            _сampaignSrv = (CampaignService)user.GetService(AdWordsService.v201809.CampaignService);
            _сampaignSrv.RequestHeader.clientCustomerId = @clientCustomer;
            _selector = new Selector();
            _fieldNames = new List<string>();
            _colNames = new List<string>();

            _resultFields = resultFields;

            // Names missing from resultFields are skipped silently. Column order follows the input
            // order, and _colNames and _fieldNames stay parallel by index.
            foreach (var arrField in arrFields)
            {
                if (!_resultFields.ContainsKey(arrField))
                {
                   continue;
                }

                var xRes = _resultFields[arrField];
                _colNames.Add(xRes.Title);
                _fieldNames.Add(xRes.Identifier);
            }

            _selector.fields = _fieldNames.ToArray();

            var predicates = new List<Predicate>();
            // A filter is added only for a non-empty value. Otherwise every campaign in the
            // account is returned.
            if (!string.IsNullOrEmpty(predicateValue))
            {
                predicates.Add(new Predicate
                                   {
                                       @operator = PredicateOperator.EQUALS,
                                       field = "PREDICATE_FIELD",
                                       values = new[] { predicateValue }
                                   });
            }
            _selector.predicates = predicates.ToArray();

            // Only the date part is sent. For example, 5 March 2019 becomes "20190305", and any
            // time of day is dropped.
            _selector.dateRange = new DateRange
                                      {
                                          min = dateFrom.ToString("yyyyMMdd"),
                                          max = dateTo.ToString("yyyyMMdd")
                                      };

            Paging paging;
            if (_pageCursor != null)
            {
                _pageCursor.Take = take;
                paging = new Paging { startIndex = _pageCursor.NextSkip, numberResults = _pageCursor.NextTake };
                // Any page after the first counts as a continuation, so the header row is not
                // emitted again.
                _continue = _continue || _pageCursor.Page > 0;
            }
            else
            {
                // Without a cursor, the request always starts at the first result.
                paging = new Paging { startIndex = 0, numberResults = take };
            }
            _selector.paging = paging;
        }

        public ResultCell[,] GetResult()
        {
            // When a throttling device is given, the service call runs through it.
            var campaignPage = _device != null ? _device.Run(GetCampaignPage) : GetCampaignPage();

            return ConvertCampaignPageToResultCells(campaignPage);

        }

        public Task<ResultCell[,]> GetResultAsync()
        {
            return GetResultAsync(CancellationToken.None);
        }
        public async Task<ResultCell[,]> GetResultAsync(CancellationToken cancelToken)
        {
            var campaignPage = _device != null ? await _device.RunAsync(() => GetCampaignPageAsync(cancelToken)) : await GetCampaignPageAsync(cancelToken);

            return ConvertCampaignPageToResultCells(campaignPage);

        }

        private async Task<CampaignPage> GetCampaignPageAsync(CancellationToken ct)
        {
            return await SeoTools.Utils.AsyncUtils.SyncToAsyncWithCancellation(GetCampaignPage, ct);
        }

        private ResultCell[,] ConvertCampaignPageToResultCells(CampaignPage campaignPage)
        {
            if (_pageCursor != null)
            {
                // Reports the total available on the server, not the size of this page.
                _pageCursor.AvaliableRows = campaignPage.totalNumEntries; //<= совокупное кол-во результатов, доступных для запроса
            }

            var resCells = new List<ResultCell[]>();

            int countProjColumn = _colNames.Count();


            // The header comes first and only on non-continued requests.
            if (!_continue)
            {
                var header = new ResultCell[countProjColumn];
                int headerCol = 0;

                foreach (var strCol in _colNames)
                {

                    header[headerCol++] = new ResultCell { Value = strCol };       
                }

                resCells.Add(header);
            }

            // entries can be null for an empty page. The grid then holds at most the header.
            if (campaignPage.entries != null)
            {
                foreach (var campaign in campaignPage.entries)
                {
                    var res = new ResultCell[countProjColumn];
    
                    int col = 0;

                    foreach (var fieldName in _fieldNames)
                    {
                        var xRes = _resultFields[fieldName];
                        res[col++] = xRes.GetResultCell(campaign);
                    }

                    if (_pageCursor != null)
                    {
                        // Counts data rows only. The header is not included.
                        _pageCursor.FetchedRows++;
                    }

                    resCells.Add(res);
                }
            }
            return TaskPaneWizardUtils.ConvertToResultCellArray(resCells);
        }

        private CampaignPage GetCampaignPage()
        {
            return _сampaignSrv.get(_selector);
        }
    }
}
