/*
 * Presents a date-range input as a list of selectable range items with editable start and end
 * dates. Each fill rebuilds a two-way map between the parameter's ranges and their items. Any
 * later change of selection or date is written back to the parameter through that map.
 */
using System;
using System.Collections.ObjectModel;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.TaskPaneWizard.Parameters.Date;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateIntervalParameterController : ParameterController<DateIntervalParameter, UIDateIntervalParameterModel>
    {
        private Map<DateRange, UIDateRangeItem> _rangesMap;

        public DateIntervalParameterController(DateIntervalParameter parameter) : base(parameter)
        {
        }

        protected override UIDateIntervalParameterModel CreateModel()
        {
            return new UIDateIntervalParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            // Each item computes its dates from today when asked; only Custom allows manual
            // editing, and Null shows no dates.
            _rangesMap = Parameter.Ranges.ToMap(range => new UIDateRangeItem(
                    () => range.StartDate(DateTime.Today).GetValueOrDefault(),
                    () => range.EndDate(DateTime.Today).GetValueOrDefault())
                {
                    Name = range.Name,
                    AllowManualEdit = range == DateRanges.Custom,
                    ShowDates = range != DateRanges.Null
                });
            Model.RangeItems = new ObservableCollection<UIDateRangeItem>(_rangesMap.Forward);
            if (Parameter.StartDate.HasValue)
            {
                Model.StartDate = Parameter.StartDate.Value;
            }
            if (Parameter.EndDate.HasValue)
            {
                Model.EndDate = Parameter.EndDate.Value;
            }
            // Set last. Parameter.Range must be one of Parameter.Ranges for this lookup to find an
            // item.
            Model.SelectedRangeItem = _rangesMap.Forward[Parameter.Range];
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if ((property == nameof(Model.SelectedRangeItem) || property == nameof(Model.StartDate) ||
                 property == nameof(Model.EndDate)) && Model.SelectedRangeItem != null)
            {
                Parameter.Range = _rangesMap.Reverse[Model.SelectedRangeItem];
                // Setting Range recomputes the dates for named ranges, but the model's dates then
                // replace them; Null clears both.
                Parameter.StartDate = Parameter.Range == DateRanges.Null ? (DateTime?)null : Model.StartDate;
                Parameter.EndDate = Parameter.Range == DateRanges.Null ? (DateTime?)null : Model.EndDate;
            }
        }
    }
}
