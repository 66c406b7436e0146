/*
 * Editor binding for a ConnectorColumn: the header, as for any column; the connector's parameters
 * keep the values they were given in the connector's own wizard.
 */
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns.Connectors
{
    public class ConnectorController : ColumnControllerBase<ConnectorColumn, UISpiderColumn>
    {
        public ConnectorController(ConnectorColumn column) : base(column)
        {
            Model = new UISpiderColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header
            };
        }

        public override ConnectorColumn GetColumn()
        {
            Column.Header = Model.Header;
            return Column;
        }
    }
}
