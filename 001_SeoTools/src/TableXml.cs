/*
 * Plain data holder for a table's type, id, start address and sheet id.
 */
namespace SeoTools
{
	public class TableXml
	{
		public TableTypeEnum? TableType { get; set; }
		public string TableId { get; set; }
		public string TableStartAddressA1 { get; set; }
		public string SeoToolsSheetId { get; set; }
	}
}
