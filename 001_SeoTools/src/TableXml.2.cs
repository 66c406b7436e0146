namespace SeoTools
{
    public class TableXml
    {
        public TableTypeEnum? TableType { get; set; }

        public string TableId { get; set; }

        public string TableStartAddressA1 { get; set; }

        /// <summary>
        /// Holds the sheet's stable ID rather than its name, so renaming the sheet keeps the link.
        /// </summary>
        public string SeoToolsSheetId { get; set; }
    }
}
