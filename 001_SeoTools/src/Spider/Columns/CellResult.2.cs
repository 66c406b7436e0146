namespace SeoTools.Spider.Columns
{
  /// <summary>
  /// One spreadsheet cell: a value plus an optional format, error, warning and comment.
  /// </summary>
  public class CellResult
  {
    public object Value { get; set; }

    public string NumberFormat { get; set; }

    public object Error { get; set; }

    public string Warning { get; set; }

    public string Comment { get; set; }

    public CellResult()
    {
    }
  }
}
