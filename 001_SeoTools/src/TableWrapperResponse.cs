/*
 * Holds fixed message strings for a destination range that has non-empty cells or overlaps its
 * source.
 */
using HtmlAgilityPack;

namespace SeoTools
{
	internal class TableWrapperResponse
	{
		internal const string NonEmptyCells = "Not all cells in destination range are empty";
		internal const string OverlappingSourceRange = "Destination range overlaps source UDF cell";
		internal const string PreWorkbookActivate = "Please refresh me";
	}
}
