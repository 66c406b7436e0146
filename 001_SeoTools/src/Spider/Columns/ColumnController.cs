/*
 * Wraps one Column in a UISpiderColumn model that shows its label and an editable header.
 */
using HtmlAgilityPack;
using SeoTools.Utils;
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
    public class ColumnController<TColumn> : ColumnControllerBase<TColumn, UISpiderColumn>
        where TColumn : Column, new()
    {
        public ColumnController(TColumn column) : base(column)
        {
            this.Model = new UISpiderColumn
            {
                DisplayHeader = this.Column.GetHeader(true),
                Header = this.Column.Header
            };
        }

        public override TColumn GetColumn()
        {
            // Header edits in the model reach the column only when this is called.
            this.Column.Header = this.Model.Header;
            return this.Column;
        }
    }
}
