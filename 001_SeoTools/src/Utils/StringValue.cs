using System;

namespace SeoTools.Utils
{
    /// <summary>
    /// Text attached to an enum member; EnumUtils.GetStringValue reads it back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
