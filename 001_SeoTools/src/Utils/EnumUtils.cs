using System;
using System.Linq;

namespace SeoTools.Utils
{
    public static class EnumUtils
    {
        /// <summary>
        /// Returns the Value of the member's first StringValue attribute, or null when it has none.
        /// </summary>
        public static string GetStringValue(this Enum value)
        {
            // Get the type
            var type = value.GetType();

            // Get fieldinfo for this type
            var fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            var attribs = fieldInfo.GetCustomAttributes(typeof (StringValue), false) as StringValue[];

            // Return the first if there was a match.
            return attribs != null && attribs.Length > 0 ? attribs[0].Value : null;
        }

        /// <summary>
        /// Returns the text of the member's Description attribute, or its name when it has none.
        /// </summary>
        public static string EnumDescription(this Enum value)
        {
            var fieldInfo = value.GetType().GetField(value.ToString());
            var attribs = fieldInfo?.GetCustomAttributes(typeof (System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[];
            return attribs != null && attribs.Length > 0 ? attribs[0].Description : value.ToString();
        }

        /// <summary>
        /// Returns null for null, empty or unmatched input. Matching ignores case, so "red" finds
        /// member Red.
        /// </summary>
        public static T? Parse<T>(string input) where T : struct
        {
            if (!typeof (T).IsEnum)
                throw new ArgumentException("T must be an enumerated type");

            if (!string.IsNullOrEmpty(input))
            {
                // The filter only confirms that a name matches. The first match returns, parsing
                // input itself case-insensitively.
                foreach (var v in Enum.GetNames(typeof (T)).Where(v => v.Trim().ToUpperInvariant() == input.Trim().ToUpperInvariant()))
                {
                    return (T) Enum.Parse(typeof (T), input, true);
                }
            }

            return null;
        }
    }
}
