using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
  public class ColumnController<TColumn> : ColumnControllerBase<TColumn, UISpiderColumn> where TColumn : Column, new()
  {
    public ColumnController(TColumn column)
      : base(column)
    {
      UISpiderColumn uiSpiderColumn = new UISpiderColumn();
      uiSpiderColumn.DisplayHeader = this.Column.GetHeader(true);
      uiSpiderColumn.Header = this.Column.Header;
      this.Model = uiSpiderColumn;
    }

    public override TColumn GetColumn()
    {
      // Header edits land on the model only, so copy them back before handing out the column.
      this.Column.Header = this.Model.Header;
      return this.Column;
    }
  }
}
