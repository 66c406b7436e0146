/*
 * Connects an IsFoundOnPageColumn to its settings model; GetColumn copies the edited values back.
 */
using SeoToolsUI.Spider.Columns.Page;

namespace SeoTools.Spider.Columns.Http
{
    public class IsFoundOnPageController : ColumnControllerBase<IsFoundOnPageColumn, UIIsFoundOnPageColumn>
    {
        public IsFoundOnPageController(IsFoundOnPageColumn column) : base(column)
        {
            Model = new UIIsFoundOnPageColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Text = Column.Text,
                CaseSensitive = Column.CaseSensitive
            };
        }

        public override IsFoundOnPageColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.Text = Model.Text;
            Column.CaseSensitive = Model.CaseSensitive;
            return Column;
        }
    }
}
