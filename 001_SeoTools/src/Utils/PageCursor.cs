/*
 * Where a page-by-page fetch stands: the page size and whether pages are even (each full page has
 * PageSize rows), the page and the rows fetched so far, the rows the source says it has, how many
 * rows the caller wants (Take), and, when a parameter is fetched value by value (batches), the
 * values and the position in them. IncrPage moves to the next page, or to the first page of the
 * next batch value, and says whether there is one. Cache keeps values across the pages.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Utils
{
    public class PageCursor
    {
        private int _fetchedRowsAtLastPage = -1;

        public int PageSize { get; set; }
        public bool EvenPages { get; set; }
        public int Page { get; set; }
        public int FetchedRows { get; set; }
        public int TotalFetchedRows { get; set; }
        public int? AvaliableRows { get; set; }
        public int Take { get; set; }
        public bool Stopped { get; set; }

        public string[] BatchValues { get; set; }
        public int BatchPosition { get; set; }
        public bool BatchWithoutCursor { get; set; }

        public Dictionary<string, object> Cache { get; } = new Dictionary<string, object>();

        /// <summary>The pages the source has, when it says how many rows it has.</summary>
        public int? Pages => AvaliableRows == null || PageSize <= 0 ? (int?)null : (AvaliableRows.Value + PageSize - 1) / PageSize;

        /// <summary>Rows to skip for the next page: the pages before it.</summary>
        public int NextSkip => Page * PageSize;

        /// <summary>Rows to ask for next: a page, or what is left of Take when that is less.</summary>
        public virtual int NextTake => Take > 0 && (PageSize <= 0 || Take - FetchedRows < PageSize) ? Math.Max(0, Take - FetchedRows) : PageSize;

        public virtual bool IncrPage()
        {
            if (Stopped)
                return false;

            // Another page of the same value: the last page brought rows (a full page when pages
            // are even), and neither the source's rows nor Take are used up.
            if (!BatchWithoutCursor && PageSize > 0 && FetchedRows > _fetchedRowsAtLastPage && FetchedRows > 0
                && (!EvenPages || FetchedRows == NextSkip + PageSize)
                && (AvaliableRows == null || FetchedRows < AvaliableRows)
                && (Take <= 0 || FetchedRows < Take))
            {
                _fetchedRowsAtLastPage = FetchedRows;
                Page++;
                return true;
            }

            // Else the first page of the next batch value.
            if (BatchValues != null && BatchPosition + 1 < BatchValues.Length)
            {
                BatchPosition++;
                TotalFetchedRows += FetchedRows;
                FetchedRows = 0;
                _fetchedRowsAtLastPage = -1;
                Page = 0;
                AvaliableRows = null;
                return true;
            }

            return false;
        }
    }
}
