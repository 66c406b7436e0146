using SeoToolsUI.TaskPaneWizard.Parameters.Date;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SeoTools.Utils;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Date
{
    /// <summary>
    /// Single date parameter. Reset sets it from DefaultValue or now, moved by OffsetDays.
    /// </summary>
    public class DateParameter : Parameter
    {


        private DateTime value;

        public DateTime Value
        {
            get { return value; }
            set { this.value = value; }
        }

        private DateTime? defaultValue;
        public DateTime? DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        private bool nullable;
        public bool Nullable
        {
            get { return nullable; }
            set { nullable = value; }
        }

    

        private int offsetDays;

        public int OffsetDays
        {
            get { return offsetDays; }
            set { offsetDays = value; }
        }
      

        public override XElement SaveConfig()
        {
            XElement node = base.SaveConfig();
            // Stored as the element text with the date only, so any time of day is lost.
            node.SetValue(Value.ToString("yyyy-MM-dd"));
            return node;
        }

        protected override void LoadConfigFromNode(XElement xNode)
        {
            // Empty or missing text makes DateTime.Parse throw.
            this.Value = DateTime.Parse(xNode.Value);
        }

        public override void Reset()
        {
            // Example: with no default and OffsetDays -1, the value is yesterday at the current
            // time of day.
            Value = (DefaultValue ?? DateTime.Now).AddDays(OffsetDays);
        }

        public override object[] GetValues()
        {
            return new object[] { Value };
        }

        public override Type[] GetValueTypes()
        {
            return new Type[] { typeof(DateTime) };
        }

        public override string[] GetValueNames()
        {
            return null;
        }

        public override void SetValues(object[] values)
        {
            // A null value leaves the current date unchanged, since Value cannot hold null.
            if (values[0] != null)
            {
                this.Value = (DateTime)values[0];
            }
        }

        public override object[] ReadValues(Queue<object> args)
        {
            object arg = args.Dequeue();
            // Only a nullable parameter turns a missing argument into a null value. Otherwise the
            // argument is always passed to ParseDate.
            if (Nullable)
            {
                return arg == null ? new object[1] : new object[] { arg.ParseDate() };
            }
            return new object[] { arg.ParseDate() };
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
