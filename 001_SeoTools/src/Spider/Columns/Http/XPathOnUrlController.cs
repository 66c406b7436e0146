/*
 * Copies the column's XPath and attribute into the query form model (query and attribute fields)
 * and writes the edited values back in GetColumn.
 */
using SeoToolsUI.Spider.Columns.Misc;

namespace SeoTools.Spider.Columns.Http
{
    public class XPathOnUrlController : ColumnControllerBase<XPathOnUrlColumn, UICsQueryOnUrlColumn>
    {
        public XPathOnUrlController(XPathOnUrlColumn column) : base(column)
        {
            Model = new UICsQueryOnUrlColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Query = Column.XPath,
                Attribute = Column.Attribute
            };
        }

        public override XPathOnUrlColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.XPath = Model.Query;
            var attr = Model.Attribute;
            Column.Attribute = string.IsNullOrWhiteSpace(attr) ? null : attr.Trim();
            return Column;
        }
    }
}
