/*
 * Holds a date range input as a named range plus start and end dates. Choosing any named range
 * other than Custom recomputes both dates from today, while Custom keeps dates that were set
 * directly. The selection is saved as its index in Ranges, with explicit dates only for Custom,
 * and restored the same way. Reset picks the range named by DefaultValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CsQuery.ExtensionMethods;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateIntervalParameter : Parameter
    {
        /// <summary>
        /// Order is part of the stored format, because SaveConfig writes a range as its position
        /// here; reordering or inserting entries changes what saved settings load as.
        /// </summary>
        private static readonly DateRange[] DefaultRanges = {
            DateRanges.Custom,
            DateRanges.Today,
            DateRanges.Yesterday,
            DateRanges.Tomorrow,
            DateRanges.ThisWeekMonSun,
            DateRanges.ThisWeekSunSat,
            DateRanges.ThisMonth,
            DateRanges.ThisQuarter,
            DateRanges.ThisYear,
            DateRanges.LastWeekMonSun,
            DateRanges.LastWeekSunSat,
            DateRanges.LastMonth,
            DateRanges.LastQuarter,
            DateRanges.LastYear,
            DateRanges.Last7Days,
            DateRanges.Last30Days,
            DateRanges.NextMonth,
            DateRanges.NextQuarter,
            DateRanges.NextYear,
            DateRanges.Next7Days,
            DateRanges.Next30Days
        };

        /// <summary>
        /// Null is appended last, so every other range has the same index whether or not Nullable
        /// is set; ThisMonth is 6 in both lists.
        /// </summary>
        private static readonly DateRange[] NullableRanges = DefaultRanges.Concat(new[]{DateRanges.Null}).ToArray();

        private DateRange _range;

        public string DefaultValue { get; set; }
        /// <summary>
        /// Depends on Nullable when read, so Nullable must be set before a config is loaded or
        /// saved.
        /// </summary>
        public IReadOnlyCollection<DateRange> Ranges => Nullable ? NullableRanges : DefaultRanges;
        public DateRange Range
        {
            get => _range;
            // For Custom the dates are left untouched. Callers therefore set Range before the
            // dates, because setting the dates first and then a named range overwrites them.
            set
            {
                _range = value;
                if (_range != DateRanges.Custom)
                {
                    StartDate = _range.StartDate(DateTime.Today);
                    EndDate = _range.EndDate(DateTime.Today);
                }
            }
        }
        public bool Nullable { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public override XElement SaveConfig()
        {
            var r = base.SaveConfig();
            r.Add(new XAttribute("Range", Ranges.IndexOf(Range)));
            if (Range == DateRanges.Custom)
            {
                // A missing date is written as DateTime.MinValue, that is "0001-01-01", and only
                // the date part is kept.
                r.Add(new XAttribute("Start", (StartDate ?? DateTime.MinValue).ToString("yyyy-MM-dd")),
                    new XAttribute("End", (EndDate ?? DateTime.MinValue).ToString("yyyy-MM-dd")));
            }
            return r;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            var attrRange = xNode.Attribute("Range");
            if (attrRange == null) return;
            var idxRange = int.Parse(attrRange.Value);
            // Range is assigned before the dates so that, for Custom, the loaded dates are kept;
            // for any other range the dates come from today, not from the file.
            Range = Ranges.ElementAt(idxRange);
            if (Range == DateRanges.Custom)
            {
                var attrStart = xNode.Attribute("Start");
                if(attrStart != null) StartDate = DateTime.Parse(attrStart.Value);
                var attrEnd = xNode.Attribute("End");
                if(attrEnd != null) EndDate = DateTime.Parse(attrEnd.Value);
            }
        }

        public override void Reset()
        {
            // Week ranges are not listed here, so a DefaultValue naming one falls back like an
            // unknown name.
            var allKnownRanges = new Dictionary<string, DateRange>
            {
                ["LastYear"] = DateRanges.LastYear,
                ["Last30Days"] = DateRanges.Last30Days,
                ["Last7Days"] = DateRanges.Last7Days,
                ["LastMonth"] = DateRanges.LastMonth,
                ["ThisYear"] = DateRanges.ThisYear,
                ["ThisMonth"] = DateRanges.ThisMonth,
                ["ThisQuarter"] = DateRanges.ThisQuarter,
                ["LastQuarter"] = DateRanges.LastQuarter,
                ["Today"] = DateRanges.Today,
                ["Yesterday"] = DateRanges.Yesterday,
                ["Tomorrow"] = DateRanges.Tomorrow,
                ["NextMonth"] = DateRanges.NextMonth,
                ["NextQuarter"] = DateRanges.NextQuarter,
                ["NextYear"] = DateRanges.NextYear,
                ["Next30Days"] = DateRanges.Next30Days,
                ["Next7Days"] = DateRanges.Next7Days,
                ["Custom"] = DateRanges.Custom
            };

            DefaultValue = DefaultValue ?? "Unspecified";
            // An unknown name falls back to Null when Nullable and to Last7Days otherwise. A null
            // DefaultValue becomes "Unspecified", which matches nothing, so a non-nullable input
            // with no default resets to the last seven days.
            Range = allKnownRanges.ContainsKey(DefaultValue) ? allKnownRanges[DefaultValue] : Nullable ? DateRanges.Null : DateRanges.Last7Days;
        }

        public override object[] GetValues()
        {
            return new object[]{StartDate, EndDate};
        }

        public override System.Type[] GetValueTypes()
        {
            return new[]{typeof(DateTime), typeof(DateTime)};
        }

        public override string[] GetValueNames()
        {
            return new[]{"StartDate", "EndDate"};
        }

        public override void SetValues(object[] values)
        {
            var start = values[0];
            var end = values[1];
            // If either end is missing, a nullable input switches to Null, while a non-nullable
            // one keeps its current range and dates.
            if (start == null || end == null)
            {
                if (Nullable) Range = DateRanges.Null;
                return;
            }
            if (start != null && end != null)
            {
                // Custom is set first so that the dates assigned next are kept.
                Range = DateRanges.Custom;
                StartDate = (DateTime) start;
                EndDate = (DateTime) end;
            }
        }

        public override object[] ReadValues(Queue<object> args)
        {
            var start = args.Dequeue();
            var end = args.Dequeue();
            // Takes two items off the queue, start then end, parsing each non-null one with
            // ParseDate and keeping nulls as nulls.
            return new object[]{start != null ? (object)start.ParseDate() : null, end != null ? (object)end.ParseDate() : null};
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
            // No validation for now
        }

        public override IEnumerable<ValidationError> Validate()
        {
            return Enumerable.Empty<ValidationError>();
        }

        public override void UpdateDefaultValue(IParameter setting)
        {
        }

        public override void UpdateHelpText()
        {
        }
    }
}
