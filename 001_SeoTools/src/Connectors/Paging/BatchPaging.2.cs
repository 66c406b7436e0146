using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Connectors;
using ExcelDna.Integration;
using SeoTools.Utils;
using SeoTools.UI.Connector;
using SeoTools.Connectors.Parsers;


namespace SeoTools.Connectors.Paging
{
    /// <summary>
    /// Sends batch values in groups of ItemsPerBatch per request.
    /// </summary>
    public class BatchPaging : AbstractPaging
    {
        private int itemsPerBatch;
        private string[] batches;

        public int ItemsPerBatch
        {
            get
            {
                return this.itemsPerBatch;
            }
            set
            {
                this.itemsPerBatch = value;
            }
        }

        public BatchPaging()
        {
            this.ShowTake = false;
        }

        /// <summary>
        /// Returns null when the connector has no paging element. items_per_batch defaults to 1.
        /// </summary>
        public static BatchPaging Build(XElement xConnector, AbstractConnector connector)
        {
            BatchPaging batchPaging = null;

            XElement xPaging = xConnector.Element((XName)"paging");

            if (xPaging != null)
            {
                batchPaging = new BatchPaging();
                batchPaging.ItemsPerBatch = xPaging.AttributeValueOrDefault("items_per_batch", 1);
                // Spaces are removed, so ", " acts as ",". Values are trimmed after splitting
                // anyway.
                batchPaging.BatchSeparator = xPaging.AttributeValueOrDefault("batch_separator", Constants.DEFAULT_BATCH_SEPARATOR).Replace(" ", "");

                batchPaging.BatchParameter = xPaging.AttributeValueOrThrow<string>("batch_param");
            }


            return batchPaging;
        }

        /// <summary>
        /// Unlike the base class, the list is rebuilt whenever Page is 0, whatever the batch
        /// position.
        /// </summary>
        public override void PrepareModelAndPageCursor(ConnectorModel model, PageCursor cursor)
        {
            if (cursor.Page == 0)
            {
                if (!model.Dictionary.ContainsKey(BatchParameter))
                {
                    throw new Exception("Prepare Page not set for worksheet on '" + BatchParameter + "'. Unable to know current batch environment.");
                }

                this.batches = ((string)model.Dictionary[BatchParameter]).Split(new string[] { "\r\n", "\n", "\r", this.BatchSeparator }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => v.Trim()).Where(v => !string.IsNullOrEmpty(v)).ToArray();

                cursor.Cache["batch_values"] = this.batches;

                // Example: five values with 2 per batch give "a,b", "c,d" and "e".
                if (ItemsPerBatch > 1)
                {
                    cursor.BatchValues = this.Bulk(this.batches, this.ItemsPerBatch, this.BatchSeparator);
                }
                else
                {
                    cursor.BatchValues = this.batches;
                }
                cursor.BatchWithoutCursor = true;
            }
            else
            {
                this.batches = (string[])cursor.Cache["batch_values"];

                // Grouped values are set only on page 0. Later pages keep that grouped array on
                // the cursor, and only the ungrouped case reloads it from the cache.
                if (ItemsPerBatch == 1)
                {
                    cursor.BatchValues = (string[])cursor.Cache["batch_values"];
                }
            }

            // An empty list sends an empty string instead of indexing past the end.
            model.Dictionary[BatchParameter] = cursor.BatchValues.Length > 0 ? cursor.BatchValues[cursor.BatchPosition] : string.Empty;
        }

        /// <summary>
        /// Makes ceil(n / bulkNumber) groups, and the last one may be shorter. bulkNumber must be
        /// positive, because zero would never advance count.
        /// </summary>
        private string[] Bulk(string[] list, int bulkNumber, string separator)
        {
            int count = 0;
           
            List<string> result = new List<string>();
            while (count < list.Length)
            {
                result.Add(string.Join(separator, list.Skip(count).Take(bulkNumber)));
                count += bulkNumber;
            }

            return result.ToArray();

        }
    }
}
