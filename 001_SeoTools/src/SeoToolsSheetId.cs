using Microsoft.Office.Interop.Excel;
using SeoTools.Utils;

namespace SeoTools
{
	internal class SeoToolsSheetId
	{
		internal string Id { get; set; }
		/// <summary>
		/// Returns null if Id is null, or worksheet is not found
		/// </summary>
		internal string GetWorksheetName()
		{
			if (string.IsNullOrWhiteSpace(Id))
			{
				return null;
			}

			foreach (Worksheet worksheet in SeoToolsFunctions.ExcelApplication.Worksheets)
			{
				if (worksheet.GetSeoToolsSheetId() == Id)
				{
					return worksheet.Name;
				}
			}
			return null;
		}
		internal SeoToolsSheetId Clone()
		{
			return new SeoToolsSheetId {Id = Id == null ? null : string.Copy(Id)};
		}
	}
}
