/*
 * Runs one request per batch of values taken from a connector parameter, with no page-cursor
 * paging. Build reads the Batch element. On page 0, AdjustModelAndPageCursor splits the
 * parameter's text into values, caches them on the cursor and can group them with
 * SplitIntoSmallerStrings. Every call then writes the value at the cursor's batch position back
 * into the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Paging
{
    public class BatchPaging : AbstractPaging
    {
        /// <summary>
        /// Filled on each AdjustModelAndPageCursor call, either from the parameter or from the
        /// cursor cache.
        /// </summary>
        private string[] batchValues;
        public int ItemsPerBatch { get; set; }

        public BatchPaging()
        {
            this.ShowTake = false;
        }

        public static BatchPaging Build(XElement xConnector, AbstractConnector connector)
        {
            var xPaging = xConnector.Element("Batch");
            if (xPaging != null)
            {
                return new BatchPaging()
                {
                    ItemsPerBatch = xPaging.AttributeValueOrDefault<int>("ItemsPerBatch", 1),
                    BatchSeparator = xPaging.AttributeValueOrDefault("Separator", @"\n").Replace("\\n", "\n"),
                    BatchParameter = xPaging.AttributeValueOrThrow<string>("Parameter"),
                };
            }

            return null;
        }

        public override void AdjustModelAndPageCursor(ConnectorModel model, PageCursor cursor)
        {
            if (cursor.Page == 0)
            {
                if (!model.Dictionary.ContainsKey(BatchParameter))
                    throw new Exception($"No parameter with id '{BatchParameter}' in Connector.");

                // Splits on the two-character text \n and on the separator, then trims and drops
                // blanks.
                batchValues =
                    ((string)model.Dictionary[BatchParameter])
                    .Split(new[] { "\\n", BatchSeparator }, StringSplitOptions.RemoveEmptyEntries).Select((e) => e.Trim())
                    .Where((e) => !string.IsNullOrEmpty(e))
                    .ToArray();

                cursor.Cache["BatchValues"] = batchValues;
                cursor.BatchWithoutCursor = true;
                // With ItemsPerBatch 2 and separator ",", the values a, b, c, d and e become
                // "a,b", "c,d" and "e", which means three requests.
                cursor.BatchValues = ItemsPerBatch > 1 ? SplitIntoSmallerStrings(batchValues, ItemsPerBatch, BatchSeparator) : batchValues;
            }
            else
            {
                batchValues = (string[])cursor.Cache["BatchValues"];
                // Only ungrouped values are reloaded from the cache. Grouped values stay as they
                // were already set on the cursor.
                if (ItemsPerBatch == 1)
                {
                    cursor.BatchValues = (string[])cursor.Cache["BatchValues"];
                }
            }

            // An empty list sends an empty string instead of indexing past the end.
            model.Dictionary[BatchParameter] = cursor.BatchValues.Length > 0 ? cursor.BatchValues[cursor.BatchPosition] : string.Empty;
        }

        private string[] SplitIntoSmallerStrings(string[] input, int ItemsPerBatch, string BatchSeparator)
        {
            var ret = new List<string>();

            // Each step takes up to ItemsPerBatch values, so the last group may be shorter.
            for (int i = 0; i < input.Length; i += ItemsPerBatch)
            {
                ret.Add(string.Join(BatchSeparator, input.Skip(i).Take(ItemsPerBatch)));
            }
            return ret.ToArray();
        }
    }
}
