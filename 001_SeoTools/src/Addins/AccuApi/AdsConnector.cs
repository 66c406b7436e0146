using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using SeoTools.Connectors;
using SeoTools.Tracking;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;

namespace SeoTools.Addins.AccuApi
{
    public class AdsConnector : AbstractConnector
    {
        public AdsConnector(XElement xElement, Suite parent) : base(xElement,  parent) { }

        /// <summary>
        /// The Position column reads the rank passed in, not a JSON field. The other columns read
        /// fields of each ad.
        /// </summary>
        private readonly ResultField[] fields = {
            new MappedResultField {Title = "Position", Identifier="100", Checked = true, Selector = (d,x) => new ResultCell(x)},
            new MappedResultField {Title = "Title", Identifier="101", Checked = true, Selector = (d,x) => new ResultCell(d["title"].Value<string>())},
            new MappedResultField {Title = "Url", Identifier="103", Checked = true, Selector = (d,x) => new ResultCell(d["url"].Value<string>())},
            new MappedResultField {Title = "App Id", Identifier="102", Checked = true, Selector = (d,x) => new ResultCell(d["bundle_id"].Value<string>())},
            new MappedResultField {Title = "Icon Url", Identifier="104", Checked = true, Selector = (d,x) => new ResultCell(d["icon"].Value<string>())}
        };

        public override ResultField[] GetHeaders()
        {
            return fields;
        }
        public override async Task<ResultCell[,]> GetResult(object[] values, bool hideStatusBar, PageCursor cursor, Dictionary<string, object> cache, CancellationToken ct)
        {
            var model = await GetModel(values, cursor);

            var selectedHeaders = GetSelectedHeaders(model, GetHeaders()).Cast<MappedResultField>().ToList();
            var includeHeaders = GetIncludeHeaders(model, GetHeaders());
            // With headers, the header takes row 0 and ads start at row 1.
            var offset = includeHeaders ? 1 : 0;

            var apiToken = (string)model.Dictionary["apiToken"];
            var userId = (string)model.Dictionary["user_id"];
            var market = (string)model.Dictionary["market"];
            var keyword = (string)model.Dictionary["keyword"];
            var device = (string)model.Dictionary["device"];
            var region = (string)model.Dictionary["region"];
            
            // Without a timeout setting, the call waits 60000 ms.
            var timeout = model.Dictionary.ContainsKey("timeout") ? model.Dictionary["timeout"] : 60000;
            var json = await AccuApiMethods.GetResults(apiToken, userId, market, keyword, device, region, Convert.ToInt32(timeout), ct);

            // ad_results is an object keyed by position, so each rank comes from the property
            // name, and a key that is not an integer makes int.Parse throw.
            var results = json.Result["ad_results"].Children<JProperty>().Select(x => new RankedEntry<int, JObject>(int.Parse(x.Name), (JObject)x.Value));
            var filter = (string) model.Dictionary["filter_site"];
            if (!string.IsNullOrEmpty(filter))
            {
                // This is a case-sensitive substring test on the host, so "example.com" also keeps
                // "shop.example.com". It runs before paging, so skip and top count only matching
                // ads.
                results = results.Where(x => new UrlProperty(x.Data["url"].Value<string>()).Host.Contains(filter));
            }

            var skip = Convert.ToInt32(model.Dictionary["skip"]);
            var take = Convert.ToInt32(model.Dictionary["top"]);

            // Ranks sort as integers, so 10 follows 9. ToList keeps Count and the loop below from
            // re-running the query.
            results = results.OrderBy(x=>x.Rank).Skip(skip).Take(take).ToList();

            // With no ads and no header row, the table has zero rows.
            var result = new ResultCell[results.Count() + offset, selectedHeaders.Count()];

            if (includeHeaders)
            {
                for (var i = 0; i < selectedHeaders.Count; i++)
                {
                    result[0, i] = new ResultCell(selectedHeaders[i].Title);
                }
            }
            var row = offset;
            foreach (var res in results)
            {
                for (var i = 0; i < selectedHeaders.Count; i++)
                {
                    result[row, i] = selectedHeaders[i].Selector(res.Data, res.Rank);
                }
                row++;
            }
            Tracker.Track("trackingBaseUrl" + FullIdentifier, null, 1);
            return result;
        }

        public override Task ShowDebugger(ConnectorModel model, PageCursor cursor)
        {
            throw new NotImplementedException();
        }

        private class MappedResultField : ResultField
        {
            public Func<JObject, int, ResultCell> Selector {get;set;}
        }
    }
}
