using System;
using System.Windows;
using SeoTools.UI;
using SeoToolsUI.Spider.Columns.Misc;
using UICsQueryOnUrlColumn = SeoToolsUI.Spider.Columns.Misc.UICsQueryOnUrlColumn;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Copies the column's query and attribute into a form model and writes the edited values back
    /// in GetColumn.
    /// </summary>
    public class CsQueryOnUrlController : ColumnControllerBase<CsQueryOnUrlColumn, UICsQueryOnUrlColumn>
    {
        public CsQueryOnUrlController(CsQueryOnUrlColumn column) : base(column)
        {
            var model = new UICsQueryOnUrlColumn()
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Query = Column.Query,
                Attribute = Column.Attribute
            };
            Model = model;
        }
        public override CsQueryOnUrlColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.Query = Model.Query;
            var attr = Model.Attribute;
            // Blank input becomes null and anything else is trimmed. For example, "  href " is
            // stored as "href".
            Column.Attribute = string.IsNullOrWhiteSpace(attr) ? null : attr.Trim();
            return Column;
        }
    }
}
