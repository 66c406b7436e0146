namespace SeoTools
{
    /// <summary>
    /// Fixed messages about where table output may be placed.
    /// </summary>
    internal class TableWrapperResponse
    {
        internal const string EmptyDestinationMessage = "Not all cells in destination range are empty";

        internal const string OverlapMessage = "Destination range overlaps source UDF cell";

        internal const string RefreshMessage = "Please refresh me";
    }
}
