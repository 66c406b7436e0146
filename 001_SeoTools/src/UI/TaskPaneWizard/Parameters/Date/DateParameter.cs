/*
 * Holds a single date input. The date is saved as yyyy-MM-dd text and parsed back on load. Reset
 * sets it from DefaultValue, or from the current time when there is no default, shifted by
 * OffsetDays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    public class DateParameter : Parameter
    {
        public DateTime Value { get; set; }
        public DateTime? DefaultValue { get; set; }
        public bool Nullable { get; set; }
        public int OffsetDays { get; set; } = 0;

        public override XElement SaveConfig()
        {
            var r = base.SaveConfig();
            r.SetValue(Value.ToString("yyyy-MM-dd"));
            return r;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // Text that does not parse as a date makes DateTime.Parse throw here.
            Value = DateTime.Parse(xNode.Value);
        }

        public override void Reset()
        {
            // Without a default the time of day is kept: OffsetDays -1 gives yesterday at the
            // current time, though SaveConfig keeps only the date.
            Value = (DefaultValue ?? DateTime.Now).AddDays(OffsetDays);
        }

        public override object[] GetValues()
        {
            return new object[]{Value};
        }

        public override System.Type[] GetValueTypes()
        {
            return new[]{typeof(DateTime)};
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            if (values[0] != null)
                Value = (DateTime) values[0];
        }

        public override object[] ReadValues(Queue<object> args)
        {
            var value = args.Dequeue();
            // For a nullable input, a null becomes a one-element array holding null, which
            // SetValues then ignores, leaving Value as it was.
            return Nullable && value == null ? new object[1] : new object[]{value.ParseDate()};
        }

        public override void ValidateValues(List<ValidationError> errors, object[] values)
        {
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
