using System;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// A named date range ("Last 7 days", "Custom"…). StartDate and EndDate work the range out for
    /// today each time they are asked. AllowManualEdit: the dates may be typed (the custom range);
    /// ShowDates: the range has dates to show at all.
    /// </summary>
    public class UIDateRangeItem
    {
        private readonly Func<DateTime> _startDate;
        private readonly Func<DateTime> _endDate;

        public UIDateRangeItem(Func<DateTime> startDate, Func<DateTime> endDate)
        {
            _startDate = startDate;
            _endDate = endDate;
        }

        public string Name { get; set; }
        public bool AllowManualEdit { get; set; }
        public bool ShowDates { get; set; }

        public DateTime StartDate => _startDate();
        public DateTime EndDate => _endDate();
    }
}
