using System;

namespace SeoTools.Utils
{
    /// <summary>
    /// Marker for properties only; it holds no data of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DebugModeAttribute : Attribute
    {
    }
}
