using SeoTools.UI.Connector;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using SeoTools.Connectors;

namespace SeoTools.Connectors.Paging
{
    /// <summary>
    /// Base for connector paging. It holds settings read from a connector definition, and
    /// subclasses override Parse and PrepareModelAndPageCursor.
    /// </summary>
    public abstract class AbstractPaging
    {
        private int pageSize;
        private int? defaultTake;
        private int? maxTake;
        private int? minTake;
        private int? incrementTake;
        private bool evenPages;
        private bool showTake;
        private bool resultHasHeaders;
        private string batchParameter;
        private string batchSeparator;

        /// <summary>
        /// ShowTake and EvenPages default to true. A subclass constructor or builder may override
        /// them.
        /// </summary>
        protected AbstractPaging()
        {
            showTake = true;
            evenPages = true;
        }

        public int PageSize
        {
            get
            {
                return this.pageSize;
            }
            set
            {
                this.pageSize = value;
            }
        }
        public int? DefaultTake
        {
            get
            {
                return this.defaultTake;
            }
            set
            {
                this.defaultTake = value;
            }
        }
        public int? MaxTake
        {
            get
            {
                return this.maxTake;
            }
            set
            {
                this.maxTake = value;
            }
        }
        public int? MinTake
        {
            get
            {
                return this.minTake;
            }
            set
            {
                this.minTake = value;
            }
        }
        public int? IncrementTake
        {
            get
            {
                return this.incrementTake;
            }
            set
            {
                this.incrementTake = value;
            }
        }
        public bool EvenPages
        {
            get
            {
                return this.evenPages;
            }
            set
            {
                this.evenPages = value;
            }
        }
        public bool ShowTake
        {
            get
            {
                return this.showTake;
            }
            set
            {
                this.showTake = value;
            }
        }
        public bool ResultHasHeaders
        {
            get
            {
                return this.resultHasHeaders;
            }
            set
            {
                this.resultHasHeaders = value;
            }
        }
        public string BatchParameter
        {
            get
            {
                return this.batchParameter;
            }
            set
            {
                this.batchParameter = value;
            }
        }
        public string BatchSeparator
        {
            get
            {
                return this.batchSeparator;
            }
            set
            {
                this.batchSeparator = value;
            }
        }

        /// <summary>
        /// Each call returns a new cursor carrying only PageSize and EvenPages, so no page or batch
        /// state is shared between cursors.
        /// </summary>
        public virtual PageCursor GetPageCursor()
        {
            PageCursor cursor = new PageCursor();
            cursor.PageSize = PageSize;
            cursor.EvenPages = EvenPages;

            return cursor;
        }

        /// <summary>
        /// By default nothing is read from a fetch result, so the cursor gets no cache values, row
        /// total or stop flag.
        /// </summary>
        public virtual void Parse(ConnectorModel model, SeoToolsFetcher.FetchResult fetchResult, PageCursor cursor)
        {

        }

        /// <summary>
        /// Nothing happens unless BatchParameter is set. The parameter's value is split only on the
        /// first call (page 0, batch position 0). Later calls read the split list from the cursor
        /// cache.
        /// </summary>
        public virtual void PrepareModelAndPageCursor(ConnectorModel model, PageCursor cursor)
        {
            if (BatchParameter != null)
            {
                if (cursor.Page == 0 && cursor.BatchPosition == 0)
                {
                    if (!model.Dictionary.ContainsKey(BatchParameter))
                    {
                        throw new Exception("Prepare Page not set for worksheet on '" + BatchParameter + "'. Unable to know current batch environment.");
                    }

                    // The parameter value must be a string. The cast throws otherwise. Pieces are
                    // trimmed and blank ones dropped, so with separator "," the value "a, ,b"
                    // gives ["a","b"].
                    cursor.BatchValues = ((string)model.Dictionary[BatchParameter]).Split(new string[] { "\n", BatchSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => !string.IsNullOrEmpty(v)).ToArray();
                    cursor.Cache["batch_values"] = cursor.BatchValues;
                }
                else
                {
                    cursor.BatchValues = (string[])cursor.Cache["batch_values"];
                }

                // This overwrites the full list in the model with a single value. That is why
                // later calls must read the list from the cache instead. BatchPosition must be
                // below the number of values.
                model.Dictionary[BatchParameter] = cursor.BatchValues[cursor.BatchPosition];
            }
        }
    }
}
