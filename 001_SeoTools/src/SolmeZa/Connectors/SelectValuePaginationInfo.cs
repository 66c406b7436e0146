/*
 * Builds the caption for a list of selectable values that arrives in pages, from the PageCursor
 * counts and whether more pages remain. The caption is set once in the constructor.
 */
using SolmeZa.Utils;

namespace SolmeZa.Connectors
{
    public class SelectValuePaginationInfo
    {
        #region Properties
        public bool HasMorePages { get; set; }

        public string PaginationTitle { get; set; }
        #endregion
        
        /// <summary>
        /// The total shown after "of" comes from cursor.AvaliableRows when it is set. Otherwise it
        /// is "?" while more pages remain, or FetchedRows once everything is loaded. For example,
        /// 20 fetched, no AvaliableRows and more pages gives "showing first 20 of ? items".
        /// </summary>
        public SelectValuePaginationInfo(bool hasMorePages, PageCursor cursor)
        {
            string fetchNextArgs = null;

            if (cursor.AvaliableRows != null)
                fetchNextArgs = " of " + cursor.AvaliableRows + " items";
            else if (hasMorePages)
                fetchNextArgs = " of ? items";
            else
                fetchNextArgs = " of " + cursor.FetchedRows + " items";


            this.HasMorePages = hasMorePages;
            this.PaginationTitle = ((hasMorePages ? "showing first " : "showing ")+ cursor.FetchedRows + fetchNextArgs);
        }
        
        
    }
}
