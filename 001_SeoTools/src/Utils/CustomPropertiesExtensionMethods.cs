using System;

// ReSharper disable once CheckNamespace

namespace SeoTools.Utils
{
    /// <summary>
    /// Worksheets are tagged by a custom property named SeoToolsSheetIdKey. All three methods find
    /// it by an exact, case-sensitive name match.
    /// </summary>
    public static class CustomPropertiesExtensionMethods
    {
        private const string SeoToolsSheetIdKey = "SeoToolsSheetId";

        /// <summary>
        ///     Returns the sheet id stored in the worksheet's custom properties, adding a new one if it is missing.
        /// </summary>
        public static string GetOrAddSeoToolsSheetId(this Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            var ret = default(string);

            foreach (var prop in worksheet.CustomProperties)
            {
                var customProperty = (Microsoft.Office.Interop.Excel.CustomProperty) prop;
                if (customProperty.Name == SeoToolsSheetIdKey)
                {
                    return customProperty.Value;
                }
            }

            // The "N" format gives 32 hex digits with no hyphens, so the id has no separators.
            var guid = Guid.NewGuid();
            ret = guid.ToString("N");
            // Storing the id on the sheet makes later calls return this same value instead of a
            // new one.
            worksheet.CustomProperties.Add(SeoToolsSheetIdKey, ret);
            return ret;
        }

        public static bool SeoToolsSheetIdExists(this Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            foreach (var prop in worksheet.CustomProperties)
            {
                var customProperty = (Microsoft.Office.Interop.Excel.CustomProperty) prop;
                if (customProperty.Name == SeoToolsSheetIdKey)
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetSeoToolsSheetId(this Microsoft.Office.Interop.Excel.Worksheet worksheet)
        {
            foreach (var prop in worksheet.CustomProperties)
            {
                var customProperty = (Microsoft.Office.Interop.Excel.CustomProperty) prop;
                if (customProperty.Name == SeoToolsSheetIdKey)
                {
                    return customProperty.Value;
                }
            }
            // Null means the sheet has no id. Unlike GetOrAddSeoToolsSheetId, this never creates
            // one.
            return null;
        }
    }
}
