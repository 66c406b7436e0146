/*
 * Holds paging progress as text fields, with display names that label the two row counts.
 */
using System.ComponentModel;

namespace SeoTools.UI.TaskPaneWizard
{
	public class ProgressModel
	{
		public string Item { get; set; }

		public string Page { get; set; }

		[DisplayName("Fetched rows")]
		public string FetchedRows { get; set; }

		[DisplayName("Total rows")]
		public string TotalRows { get; set; }
	}
}
