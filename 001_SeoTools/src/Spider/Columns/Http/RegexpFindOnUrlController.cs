/*
 * Copies the header, pattern, group and case flag of a RegexpFindOnUrlColumn into its settings
 * model; GetColumn copies them back into the column and returns it.
 */
using SeoToolsUI.Spider.Columns.Misc;

namespace SeoTools.Spider.Columns.Http
{
    public class RegexpFindOnUrlController : ColumnControllerBase<RegexpFindOnUrlColumn, UIRegexpFindOnUrlColumn>
    {
        public RegexpFindOnUrlController(RegexpFindOnUrlColumn column) : base(column)
        {
            Model = new UIRegexpFindOnUrlColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Regexp = Column.Regexp,
                RegexpGroup = Column.RegexpGroup,
                RegexpCaseSensitive = Column.RegexpCaseSensitive
            };
        }

        public override RegexpFindOnUrlColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.Regexp = Model.Regexp;
            Column.RegexpGroup = Model.RegexpGroup;
            Column.RegexpCaseSensitive = Model.RegexpCaseSensitive;
            return Column;
        }
    }
}
