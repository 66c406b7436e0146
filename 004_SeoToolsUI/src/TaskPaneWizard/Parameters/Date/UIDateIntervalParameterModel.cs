using System;
using System.Collections.ObjectModel;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// A date interval picked as a named range. Choosing a range that is not edited by hand fills
    /// StartDate and EndDate from it; the custom range keeps the dates and lets them be typed.
    /// </summary>
    public class UIDateIntervalParameterModel : UIParameterModel
    {
        private ObservableCollection<UIDateRangeItem> _rangeItems;
        private UIDateRangeItem _selectedRangeItem;
        private DateTime _startDate, _endDate;

        public ObservableCollection<UIDateRangeItem> RangeItems { get { return _rangeItems; } set { Set(ref _rangeItems, value); } }

        public UIDateRangeItem SelectedRangeItem
        {
            get { return _selectedRangeItem; }
            set
            {
                if (!Set(ref _selectedRangeItem, value)) return;
                if (value != null && value.ShowDates && !value.AllowManualEdit)
                {
                    StartDate = value.StartDate;
                    EndDate = value.EndDate;
                }
            }
        }

        public DateTime StartDate { get { return _startDate; } set { Set(ref _startDate, value); } }
        public DateTime EndDate { get { return _endDate; } set { Set(ref _endDate, value); } }
    }
}
