using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using SeoTools.Utils;
using SeoTools.UI.TaskPaneWizard;

using ResultField = SeoTools.GoogleAdwords.AdwordsManager.ResultField;

using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.AdWords.v201809;

namespace SeoTools.GoogleAdwords.Functions
{
  /// <summary>
  /// Builds one keyword query from the requested columns, filters and paging, then returns the
  /// result as a grid of cells.
  /// </summary>
  public class Keywords
  {
    readonly IDictionary<String, ResultField> fields;
    readonly Boolean countOnly;
    readonly PageCursor pageInfo;
    readonly RequestThrottlingDevice rateManager;

    readonly List<String> rows;
    readonly List<String> ids;

    readonly AdGroupCriterionService adsService;
    readonly Selector selector;

    public Keywords(Google.Api.Ads.Common.Lib.AdsUser user, 
      IDictionary<String, ResultField> resultFields, String accountID, String clientId, String clientSecret, String refreshToken,
      DateTime dateFrom, DateTime dateTo, Boolean countOnly, int count, PageCursor pageCursor = null, RequestThrottlingDevice rateManager = null)
    {
      if (user is null) throw new ArgumentNullException(nameof(user));

      this.fields = resultFields ?? throw new ArgumentNullException(nameof(resultFields));
      this.countOnly = countOnly;
      this.pageInfo = pageCursor;
      this.rateManager = rateManager;

      // Splits on whitespace, commas and semicolons, dropping empty pieces and repeats, so "a,
      // b;;a" gives "a" and "b". A null value makes Regex.Split throw.
      var geo = new Regex(@"[\s,;]+").Split(refreshToken).Where(x => x.Length > 0).Distinct().ToArray();

      adsService = (AdGroupCriterionService)user.GetService(AdWordsService.v201809.AdGroupCriterionService);
      adsService.RequestHeader.clientCustomerId = accountID;

      // Create selector.
      selector = new Selector();

      ids = new List<String>();
      rows = new List<String>();

      for (int i = 0; i < geo.Length; i++)
      {
        String f = geo[i];

        // Unknown names are skipped. Input order is kept, so rows and ids stay aligned and header
        // column i matches value column i.
        if (!fields.ContainsKey(f))
          continue;
        rows.Add(fields[f].Title);
        ids.Add(fields[f].Identifier);
      }

      selector.fields = ids.ToArray();

      List<Predicate> predicates = new List<Predicate>();

      // Always limits results to keyword criteria. The two filters below are added only when their
      // values are non-empty.
      predicates.Add(
            new Predicate()
            {
              @field = "Criteria",
              @operator = PredicateOperator.EQUALS,
              values = new string[] { "KEYWORD" }
            });

      if (!String.IsNullOrEmpty(clientId))
        predicates.Add(
          new Predicate()
          {
            @operator = PredicateOperator.EQUALS,
            @field = "KeywordMatchType",
            values = new string[] { clientId }
          });
      if (!String.IsNullOrEmpty(clientSecret))
        predicates.Add(
          new Predicate()
          {
            @operator = PredicateOperator.EQUALS,
            @field = "AdGroupId",
            values = new string[] { clientSecret }
          });
      // Create date range.
      selector.dateRange = new DateRange()
      {
        min = dateFrom.ToString("yyyyMMdd"),
        max = dateTo.ToString("yyyyMMdd"),
      };

      selector.predicates = predicates.ToArray();

      // Set optional paging if the client requested for a page only.
      if (pageCursor != null)
      {
        pageCursor.Take = count;
        selector.paging = new Paging()
        {
          startIndex = pageCursor.NextSkip,
          numberResults = pageCursor.NextTake,
        };
        // On pages after the first, no header row is emitted, so only the first page carries the
        // titles.
        this.countOnly = this.countOnly || pageCursor.Page > 0;
      }
      else
        selector.paging = new Paging()
        {
          startIndex = 0,
          numberResults = count,
        };
    }

    public ResultCell[,] GetResult()
    {
      AdGroupCriterionPage page;
      if (rateManager != null) page = rateManager.Run(() => adsService.get(selector));
      else page = adsService.get(selector);

      return CreateResultMatrix(page);
    }

    public Task<ResultCell[,]> GetResultAsync() => GetResultAsync(CancellationToken.None);
    public async Task<ResultCell[,]> GetResultAsync(CancellationToken cancelToken)
    {
      AdGroupCriterionPage page;
      if (rateManager != null) page = await rateManager.RunAsync(() => GetResultAsyncSoapSafe(cancelToken));
      else page = await GetResultAsyncSoapSafe(cancelToken);

      return CreateResultMatrix(page);
    }
    async Task<AdGroupCriterionPage> GetResultAsyncSoapSafe(CancellationToken cancelToken)
    {
      var x = AsyncUtils.SyncToAsyncWithCancellation(() => adsService.get(selector), cancelToken);
      return await x;
    }
    ResultCell[,] CreateResultMatrix(AdGroupCriterionPage page)
    {
      // The total is set before any entries are read, even when the page has no entries.
      if (pageInfo != null)
        pageInfo.AvaliableRows = page.totalNumEntries;

      List<ResultCell[]> result = new List<ResultCell[]>();

      var rowCount = rows.Count();
      // The header row uses the titles in the same order as the value columns.
      if (!countOnly)
      {
        // Заголовки
        var row = new ResultCell[rowCount];
        int x = 0;
        foreach (var r in rows)
          row[x++] = new ResultCell() { Value = r };
        result.Add(row);
      }

      // A page with no matches has no entries, so the grid holds at most the header row.
      if (page.entries == null)
        return TaskPaneWizardUtils.ConvertToResultCellArray(result);

      foreach (var a in page.entries)
      {
        var row = new ResultCell[rowCount];
        int i = 0;
        foreach (var f in ids)
        {
          var field = fields[f];
          row[i] = field.GetResultCell(a);
          i++;
        }

        // Adds to the cursor's running count rather than resetting it, so repeated calls on one
        // cursor accumulate.
        if (pageInfo != null)
          pageInfo.FetchedRows++;

        result.Add(row);
      }
      return TaskPaneWizardUtils.ConvertToResultCellArray(result);
    }
  }
}
