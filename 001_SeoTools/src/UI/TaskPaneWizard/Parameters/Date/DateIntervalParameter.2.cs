using SeoToolsUI.TaskPaneWizard.Parameters.Date;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CsQuery.ExtensionMethods;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// Holds a date range as a start and end date. The range is either a preset worked out from
    /// today, Custom with stored dates, or Null when Nullable allows an empty choice.
    /// </summary>
    public class DateIntervalParameter : Parameter
    {
        private static readonly DateRange[] AllRanges = new[] { DateRanges.Custom, DateRanges.Today, DateRanges.Yesterday, DateRanges.Tomorrow, 
            DateRanges.ThisWeekMonSun, DateRanges.ThisWeekSunSat, DateRanges.ThisMonth, DateRanges.ThisQuarter, DateRanges.ThisYear, DateRanges.LastWeekMonSun, DateRanges.LastWeekSunSat,
            DateRanges.LastMonth, DateRanges.LastQuarter, DateRanges.LastYear, DateRanges.Last7Days, DateRanges.Last30Days, DateRanges.NextMonth, DateRanges.NextQuarter, DateRanges.NextYear, 
            DateRanges.Next7Days, DateRanges.Next30Days };

        /// <summary>
        /// Null is appended last, so every other range has the same index in both lists. A saved
        /// RangeIndex therefore means the same range whether or not Nullable is set.
        /// </summary>
        private static readonly DateRange[] AllRangesNullable = AllRanges.Concat(new[] { DateRanges.Null }).ToArray();

        private string defaultValue;

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public IReadOnlyCollection<DateRange> Ranges => Nullable ? AllRangesNullable : AllRanges;

        private DateRange range;

        public DateRange Range
        {
            get => range;
            set
            {
                range = value;
                // Presets recompute both dates from today. Custom keeps whatever dates are already
                // set, so callers may set the dates before or after choosing Custom.
                if (range != DateRanges.Custom)
                {
                    StartDate = range.StartDate(DateTime.Today);
                    EndDate = range.EndDate(DateTime.Today);
                }
            }
        }


        private bool nullable;
        public bool Nullable
        {
            get { return nullable; }
            set { nullable = value; }
        }

        private DateTime? startDate;
        public DateTime? StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        private DateTime? endDate;
        public DateTime? EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        public override XElement SaveConfig()
        {
            XElement node = base.SaveConfig();
            // The index points into Ranges, which depends on Nullable. Loading an index saved
            // while Nullable was set into a non-nullable parameter can fall outside the list.
            node.Add(new XAttribute("RangeIndex", Ranges.IndexOf(Range)));
            if (Range == DateRanges.Custom)
            {
                // Dates are written only for Custom, so a saved preset such as Last Month moves
                // with the calendar on load. A missing date is written as DateTime.MinValue.
                node.Add(new object[]
                {
                    new XAttribute("StartDate", (StartDate ?? DateTime.MinValue).ToString("yyyy-MM-dd")),
                    new XAttribute("EndDate", (EndDate ?? DateTime.MinValue).ToString("yyyy-MM-dd"))
                });
            }
            return node;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            XAttribute rangeIndex = xNode.Attribute("RangeIndex");
            if (rangeIndex == null)
            {
                // Without RangeIndex, the current range and dates stay as they are.
                return;
            }

            int idx = int.Parse(rangeIndex.Value);
            // ElementAt throws if the saved index is past the end of Ranges.
            Range = this.Ranges.ElementAt(idx);

            // Set Range before reading the dates, because a preset would overwrite them.
            if (Range != DateRanges.Custom)
            {
                return;
            }

            XAttribute start = xNode.Attribute("StartDate");
            if (start != null)
            {
                StartDate = DateTime.Parse(start.Value);
            }

            XAttribute end = xNode.Attribute("EndDate");
            if (end != null)
            {
                EndDate = DateTime.Parse(end.Value);
            }
        }

        public override void Reset()
        {
            var defaults = new Dictionary<string, DateRange>()
            {
                {"Last Year",DateRanges.LastYear },
                {"Last 30 Days",DateRanges.Last30Days },
                 {"Last 7 Days",DateRanges.Last7Days },
                {"Last Month",DateRanges.LastMonth },
                {"This Year",DateRanges.ThisYear },
                {"This Month",DateRanges.ThisMonth },
                 {"This Quarter",DateRanges.ThisQuarter },
                {"Last Quarter",DateRanges.LastQuarter },
                {"Today",DateRanges.Today },
                {"Yesterday",DateRanges.Yesterday },
                {"Tomorrow",DateRanges.Tomorrow },
                {"Next Month",DateRanges.NextMonth },
                {"Next Quarter",DateRanges.NextQuarter },
                {"Next Year",DateRanges.NextYear },
                {"Next 30 Days",DateRanges.Next30Days },
                {"Next 7 Days",DateRanges.Next7Days },
                {"Custom",DateRanges.Custom }
            };

            DefaultValue = DefaultValue ?? "Today";

            // An unknown default falls back to Null when nullable, otherwise to Last7Days. The
            // Custom default keeps the existing dates.
            Range = defaults.ContainsKey(DefaultValue) ? defaults[DefaultValue] : Nullable ? DateRanges.Null : DateRanges.Last7Days;
        }

        public override object[] GetValues()
        {
            return new object[] { StartDate, EndDate };
        }

        public override Type[] GetValueTypes()
        {
            return new Type[] { typeof(DateTime), typeof(DateTime) };
        }

        public override string[] GetValueNames()
        {
            return new[]
            {
                "Start Date","End Date"
            };
        }

        public override void SetValues(object[] values)
        {
            object start = values[0];
            object end = values[1];
            // Only a pair of dates selects Custom. If either is missing, the range becomes Null
            // when nullable, and otherwise stays unchanged.
            if (start != null && end != null)
            {
                StartDate = (DateTime)start;
                EndDate = (DateTime)end;
                Range = DateRanges.Custom;
                return;
            }
            if (!Nullable)
            {
                return;
            }

            Range = DateRanges.Null;
        }

        public override object[] ReadValues(Queue<object> args)
        {
            // Always consumes two arguments, even null ones, so later parameters read from the
            // right position.
            object start = args.Dequeue(), end = args.Dequeue();
            return new object[] { start != null ? (object)start.ParseDate() : null, end != null ? (object)end.ParseDate() : null };
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {

        }

        public override IEnumerable<ValidationError> Validate()
        {
            return Enumerable.Empty<ValidationError>();
        }
    }
}
