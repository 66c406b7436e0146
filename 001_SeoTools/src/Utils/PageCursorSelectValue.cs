/*
 * Paging cursor that always takes a full page. IncrPage advances only when rows were fetched,
 * within any available count, and more rows arrived since the last advance.
 */
namespace SeoTools.Utils
{
	public class PageCursorSelectValue : PageCursor
	{
		private int _lastFetchedRows = 0;

		public override int NextTake
		{
			get
			{
				return PageSize;
			}
		}

		public override bool IncrPage()
		{
			if (!Stopped && (AvaliableRows == null || FetchedRows <= AvaliableRows))
			{
				if (FetchedRows > 0)
				{
					if (!EvenPages || FetchedRows == NextSkip + PageSize)
					{
						// don't increase Page if there is nothing to fetch
						if (Page == 0 || _lastFetchedRows < FetchedRows)
						{
							Page++;
							_lastFetchedRows = FetchedRows;
							return true;
						}
					}
				}
			}
			return false;
		}
	}
}
