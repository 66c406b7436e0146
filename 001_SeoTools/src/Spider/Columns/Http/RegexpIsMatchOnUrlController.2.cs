using SeoTools.Spider.Columns;
using SeoTools.Spider.Jobs;
using SeoTools.Spider.Jobs.Data;
using SeoToolsUI.Spider.Columns.Misc;

namespace SeoTools.Spider.Columns.Http
{
    public class RegexpIsMatchOnUrlController : ColumnControllerBase<RegexpIsMatchOnUrlColumn, UIRegexpIsMatchOnUrlColumn>
    {
        /// <summary>
        /// Copies the column's settings into a new editing model; DisplayHeader is GetHeader(true),
        /// Header the raw value.
        /// </summary>
        public RegexpIsMatchOnUrlController(RegexpIsMatchOnUrlColumn column) : base(column)
        {
            var model = new UIRegexpIsMatchOnUrlColumn();
            model.DisplayHeader = Column.GetHeader(true);
            model.Header = Column.Header;
            model.Regexp = Column.Regexp;
            model.RegexpCaseSensitive = Column.RegexpCaseSensitive;

            Model = model;
        }

        /// <summary>
        /// Writes the edited values back onto the same column instance given to the constructor and
        /// returns it; DisplayHeader is not copied back.
        /// </summary>
        public override RegexpIsMatchOnUrlColumn GetColumn()
        {
            Column.Header = Model.Header;
            Column.Regexp = Model.Regexp;
            Column.RegexpCaseSensitive = Model.RegexpCaseSensitive;

            return Column;
        }
    }
}
