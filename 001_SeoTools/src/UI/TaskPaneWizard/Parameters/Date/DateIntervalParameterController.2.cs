using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Date;
using System;
using System.Collections.ObjectModel;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateIntervalParameterController : ParameterController<SeoTools.UI.TaskPaneWizard.Parameters.Date.DateIntervalParameter, UIDateIntervalParameterModel>
    {
        public DateIntervalParameterController(SeoTools.UI.TaskPaneWizard.Parameters.Date.DateIntervalParameter parameter)
        : base(parameter)
        {
        }

        protected override UIDateIntervalParameterModel CreateModel()
        {
            return new UIDateIntervalParameterModel();
        }

        /// <summary>
        /// Links each range to its panel item. Forward finds the item to select, and Reverse finds
        /// the range the user picked.
        /// </summary>
        Map<SeoTools.UI.TaskPaneWizard.Parameters.Date.DateRange, UIDateRangeItem> ranges;

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            // Each item works out its dates when asked, so presets follow the current day. Only
            // Custom allows editing, and Null hides the dates.
            ranges = Parameter.Ranges.ToMap(d => new UIDateRangeItem(() => d.StartDate(DateTime.Today), () => d.EndDate(DateTime.Today))
            {
                Name = d.Name,
                AllowManualEdit = d == DateRanges.Custom,
                ShowDates = d != DateRanges.Null
            });
            Model.RangeItems = new ObservableCollection<UIDateRangeItem>(ranges.Forward);

            // Copy the stored dates before selecting the item, so that a change handler writing
            // panel dates back finds the stored dates.
            if (Parameter.StartDate.HasValue)
            {
                Model.StartDate = Parameter.StartDate.Value;
            }
            if (Parameter.EndDate.HasValue)
            {
                Model.EndDate = Parameter.EndDate.Value;
            }
            Model.SelectedRangeItem = ranges.Forward[Parameter.Range];
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if (property == "SelectedRangeItem" || property == "StartDate" || property == "EndDate")
            {
                if (Model.SelectedRangeItem == null)
                {
                    return;
                }
                // Range is set first because a preset recomputes the dates. The next lines then
                // replace them with the panel dates, or clear them for Null.
                Parameter.Range = ranges.Reverse[Model.SelectedRangeItem];
                Parameter.StartDate = Parameter.Range == DateRanges.Null ? (DateTime?)null : Model.StartDate;
                Parameter.EndDate = Parameter.Range == DateRanges.Null ? (DateTime?)null : Model.EndDate;
            }
        }
    }
}
