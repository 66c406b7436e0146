using System.Collections.Generic;
using System.Dynamic;

// ReSharper disable once CheckNamespace

namespace SeoTools.Utils
{
    /// <summary>
    /// Dynamic member reads and writes map to keys of Dictionary, matched by member name.
    /// </summary>
    public class DynamicDictionary : DynamicObject
    {
        public readonly Dictionary<string, object> Dictionary;

        public DynamicDictionary(Dictionary<string, object> record = null)
        {
            // A passed dictionary is used as is, not copied, so changes show in both.
            Dictionary = record ?? new Dictionary<string, object>();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Returning false for a missing key makes the dynamic read fail at runtime.
            return Dictionary.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            Dictionary[binder.Name] = value;
            return true;
        }
    }
}
