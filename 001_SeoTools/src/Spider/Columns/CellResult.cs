/*
 * One computed cell: its value, number format, error, warning and comment.
 */
namespace SeoTools.Spider.Columns
{
    public class CellResult
    {
        public object Value { get; set; }
        public string NumberFormat { get; set; }
        public object Error { get; set; }
        public string Warning { get; set; }
        public string Comment { get; set; }
    }
}
