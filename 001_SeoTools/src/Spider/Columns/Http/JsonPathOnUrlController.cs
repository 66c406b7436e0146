using System.Windows;
using SeoTools.UI;
using SeoToolsUI.Spider.Columns.Misc;
using UIJsonPathOnUrlColumn = SeoToolsUI.Spider.Columns.Misc.UIJsonPathOnUrlColumn;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Copies the column's header and path into a form model and writes them back in GetColumn.
    /// </summary>
    public class JsonPathOnUrlController : ColumnControllerBase<JsonPathOnUrlColumn, UIJsonPathOnUrlColumn>
    {
        public JsonPathOnUrlController(JsonPathOnUrlColumn column) : base(column)
        {
            var model = new UIJsonPathOnUrlColumn()
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                JsonPath = Column.JsonPath,
            };
            Model = model;
        }

        public override JsonPathOnUrlColumn GetColumn()
        {
            // Edits go straight onto Column, and that same object is returned.
            Column.Header = Model.Header;
            Column.JsonPath = Model.JsonPath;
            return Column;
        }
    }
}
