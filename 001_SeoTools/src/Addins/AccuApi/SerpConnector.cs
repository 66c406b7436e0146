using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SeoTools.Connectors;
using SeoTools.Utils;
using SeoTools.Tracking;
using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.Addins.AccuApi
{
    /// <summary>
    /// Search Engine Result Page (SERPs) related worksheet macros.
    /// </summary>
    public class SerpConnector : AbstractConnector
    {
        #region AbstractConnector methods

        /// <summary>
        /// The order of this array sets the column order. Each selector reads its own key from a
        /// result item.
        /// </summary>
        private readonly ResultField[] Headers = {
            new SerpResultField { Title = "Rank", Identifier = "SerpRank", Checked = true, CellSelector = (result, rank) => new ResultCell(rank) },
            new SerpResultField { Title = "SERP URL", Identifier = "Url", Checked = true, CellSelector = (result, rank) => new ResultCell(result["SERP_URL"].Value<string>()) },
            new SerpResultField { Title = "Title", Identifier = "Title", Checked = true, CellSelector = (result, rank) => new ResultCell(result["SERP_Title"].Value<string>()) },
            new SerpResultField { Title = "Snippet", Identifier = "Snippet", Checked = true, CellSelector = (result, rank) => new ResultCell(result["SERP_Snippet"].Value<string>()) },
            new SerpResultField { Title = "Displayed URL (Apparent Source)", Identifier = "ApparentSource", Checked = true, CellSelector = (result, rank) => new ResultCell(result["SERP_ApparentSource"].Value<string>()) },
            new SerpResultField { Title = "Featured Snippet", Identifier = "IsFeaturedSnippet", Checked = true, CellSelector = (result, rank) => new ResultCell(result["IsFeaturedSnippet"].Value<bool>()) },
            new SerpResultField { Title = "Video Result", Identifier = "IsVideoResult", Checked = true, CellSelector = (result, rank) => new ResultCell(result["IsVideoResult"].Value<bool>()) },
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="suite"></param>
        public SerpConnector(XElement config, Suite suite) : base(config, suite)
        {
        }

        /// <summary>
        /// Return the headers of the results
        /// </summary>
        /// <returns></returns>
        public override ResultField[] GetHeaders()
        {
            return Headers;
        }

        /// <summary>
        /// Get the scraping result from AccuApi.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="hideStatusBar"></param>
        /// <returns></returns>
        public override async Task<ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
        {
            var model = await GetModel(values, cursor);

            // Get selected headers
            var selectedHeaders = GetSelectedHeaders(model, GetHeaders()).Cast<SerpResultField>().ToList();

            var includeHeaders = GetIncludeHeaders(model, GetHeaders());

            // Get results
            var result = await AccuApiMethods.GetResults(
                (string)model.Dictionary["url"],
                (string)model.Dictionary["language"],
                (string)model.Dictionary["device"],
                (string)model.Dictionary["engine"], // bing/google/yahoo/yandex
                (string)model.Dictionary["query"],
                (string)model.Dictionary["resulttype"], // organic/ads/all
                Convert.ToInt32(model.Dictionary.ContainsKey("timeout") ? model.Dictionary["timeout"] : 60000), // 60 secs
                ct);

            // Items is an object keyed by rank, so the rank comes from each property name, not
            // from its position; a non-numeric name makes int.Parse throw.
            var data = result.Result["Items"].Children<JProperty>().Select(
                j => new
                {
                    Rank = int.Parse(j.Name),
                    Data = (JObject)j.Value
                });

            // Filter by query website
            if (!string.IsNullOrEmpty((string)model.Dictionary["querywebsite"]))
            {
                var querywebsite = (string)model.Dictionary["querywebsite"];
                // This is a substring test on the host, so "example.com" also keeps hosts such as
                // "blog.example.com". The match is case-sensitive.
                data = data.Where(x => new UrlProperty(x.Data["SERP_URL"].Value<string>()).Host.Contains(querywebsite));
            }

            // Filter results
            data = data.OrderBy(x => x.Rank).Skip(Convert.ToInt32(model.Dictionary["start"])).Take(Convert.ToInt32(model.Dictionary["limit"])).ToList();

            // Set number of result rows
            int outputLines = data.Count();

            // Set output dimensions
            ResultCell[,] output = new ResultCell[outputLines + (includeHeaders ? 1 : 0), selectedHeaders.Count()];

            // Add headers
            if (includeHeaders)
            {
                for (var j = 0; j < selectedHeaders.Count(); j++)
                {
                    output[0, j] = new ResultCell(selectedHeaders[j].Title);
                }
            }

            // First result row
            var index = includeHeaders ? 1 : 0;

            // Fill results
            foreach (var source in data)
            {
                for (var j = 0; j < selectedHeaders.Count(); j++)
                {
                    // The rank passed in is the service's rank, not the row number, so it survives
                    // the website filter and the start/limit paging. With start 10 and limit 5
                    // over unfiltered ranks 1..30, the rows show ranks 11 to 15.
                    output[index, j] = selectedHeaders[j].CellSelector(source.Data, source.Rank);
                }

                // Rows start at 1 when a header row was written, otherwise at 0.
                index++;
            }

            // A use is counted only after the table is filled; an exception earlier in this method
            // records nothing.
            Tracker.Track($"{DomainName}/Connectors/{FullIdentifier}", null, 1);

            return output;
        }

        public override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Adds a per-column function that builds a cell from a result item and its rank.
        /// </summary>
        private class SerpResultField : ResultField
        {
            public Func<JObject, int, ResultCell> CellSelector { get; set; }
        }
    }
}
