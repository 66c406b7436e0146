/*
 * Holds the paging and batching settings shared by connectors and turns them into a PageCursor for
 * each fetch. GetPageCursor and GetPageCursorSelectValue copy PageSize and EvenPages into a new
 * cursor of their own type. Parse is a hook that does nothing here. AdjustModelAndPageCursor,
 * called per request, replaces the batch parameter's list in the model with the single value at
 * the cursor's batch position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeoTools.Connectors.Parsers;
using SeoTools.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.Utils;
using static SeoTools.SeoToolsFetcher;

namespace SeoTools.Connectors.Paging
{
    public abstract class AbstractPaging
    {
        public int PageSize { get; set; }

        public int? DefaultTake { get; set; }

        public int? MaxTake { get; set; }

        public int? MinTake { get; set; }

        public int? IncrementTake { get; set; }

        public bool EvenPages { get; set; }

        public bool ShowTake { get; set; }

        public bool ResultHasHeaders { get; set; }

        public string BatchParameter { get; set; }

        public string BatchSeparator { get; set; }

        protected AbstractPaging()
        {
            // Both flags default to true, and subclasses or builders may change them.
            EvenPages = true;
            ShowTake = true;
        }

        public virtual PageCursor GetPageCursor()
        {
            return new PageCursor()
            {
                PageSize = this.PageSize,
                EvenPages = this.EvenPages
            };
        }

        public virtual PageCursor GetPageCursorSelectValue()
        {
            return new PageCursorSelectValue()
            {
                PageSize = this.PageSize,
                EvenPages = this.EvenPages
            };
        }

        public virtual void Parse(ConnectorModel model, FetchResult fetchResult, PageCursor cursor)
        {
        }

        public virtual void AdjustModelAndPageCursor(ConnectorModel model, PageCursor cursor)
        {
            if (BatchParameter != null)
            {
                // The list is split only on the first request of the first page. Later calls use
                // the cached copy because the last line replaces the parameter's text with one
                // value.
                if (cursor.Page == 0 && cursor.BatchPosition == 0)
                {
                    if (!model.Dictionary.ContainsKey(BatchParameter))
                        throw new Exception($"No parameter with id '{BatchParameter}' in Connector.");

                    // Splits on newlines and on the separator, then trims and drops blanks. Lines
                    // "a" and "b, c" with separator "," give ["a","b","c"].
                    cursor.BatchValues =
                        ((string)model.Dictionary[BatchParameter])
                        .Split(new[] { "\n", BatchSeparator }, StringSplitOptions.RemoveEmptyEntries).Select((e) => e.Trim())
                        .Where((e) => !string.IsNullOrEmpty(e))
                        .ToArray();

                    if (cursor.BatchValues.Length != 0)
                    {
                        cursor.Cache["batchValues"] = cursor.BatchValues;
                    }
                    else
                    {
                        // An empty list becomes one empty value so that position 0 can still be
                        // indexed.
                        cursor.BatchValues = new[] { "" };
                        cursor.Cache["batchValues"] = cursor.BatchValues;
                    }
                }
                else
                {
                    cursor.BatchValues = (string[])cursor.Cache["batchValues"];
                }

                // With position 1 in that example, the model's parameter becomes "b".
                model.Dictionary[BatchParameter] = cursor.BatchValues[cursor.BatchPosition];
            }
        }
    }
}
