using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SeoTools.Spider.Columns
{
  /// <summary>
  /// The cells one column yields. The list passed in is wrapped, not copied.
  /// </summary>
  public class ColumnResult : ReadOnlyCollection<CellResult>
  {
    public ColumnResult(IList<CellResult> results)
      : base(results)
    {
    }

    public ColumnResult(CellResult result)
      : base((IList<CellResult>) new CellResult[1]{ result })
    {
    }

    /// <summary>
    /// An empty result, with no cells.
    /// </summary>
    public ColumnResult()
      : base((IList<CellResult>) new CellResult[0])
    {
    }
  }
}
