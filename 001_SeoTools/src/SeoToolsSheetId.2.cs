using Microsoft.Office.Interop.Excel;
using SeoTools.Utils;

namespace SeoTools
{
    internal class SeoToolsSheetId
    {
        internal string TargetSheetId { get; set; }

        internal string FindWorksheetName()
        {
            switch (string.IsNullOrWhiteSpace(TargetSheetId))
            {
                case true:
                {
                    return null;
                }
                default:
                {
                    // A sheet's name can change while its stored ID stays fixed, so the name is
                    // looked up on each call. The first matching sheet wins.
                    foreach (Worksheet worksheet in SeoToolsFunctions.ExcelApplication.Worksheets)
                    {
                        switch (worksheet.GetSeoToolsSheetId() == TargetSheetId)
                        {
                            case true:
                            {
                                return worksheet.Name;
                            }
                        }
                    }

                    return null;
                }
            }
        }

        internal SeoToolsSheetId Clone()
        {
            // string.Copy throws on null, so clone only after an ID is set.
            return new SeoToolsSheetId
            {
                TargetSheetId = string.Copy(TargetSheetId)
            };
        }
    }
}
