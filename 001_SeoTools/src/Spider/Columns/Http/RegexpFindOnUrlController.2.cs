using System.Windows;
using SeoTools.Spider.Columns.Misc;
using SeoTools.UI;
using SeoToolsUI.Spider.Columns.Misc;
using UIRegexpFindOnUrlColumn = SeoToolsUI.Spider.Columns.Misc.UIRegexpFindOnUrlColumn;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Copies the column's settings into a form model, then writes the edited values back to the
    /// column in GetColumn.
    /// </summary>
    public class RegexpFindOnUrlController : ColumnControllerBase<RegexpFindOnUrlColumn, UIRegexpFindOnUrlColumn>
    {
        public RegexpFindOnUrlController(RegexpFindOnUrlColumn column) : base(column)
        {
            var model = new UIRegexpFindOnUrlColumn()
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header,
                Regexp = Column.Regexp,
                RegexpGroup = Column.RegexpGroup,
                RegexpCaseSensitive = Column.RegexpCaseSensitive,
            };
            Model = model;
        }
        public override RegexpFindOnUrlColumn GetColumn()
        {
            // Writes the edits onto Column and returns that same object, not a copy.
            Column.Header = Model.Header;
            Column.Regexp = Model.Regexp;
            Column.RegexpGroup = Model.RegexpGroup;
            Column.RegexpCaseSensitive = Model.RegexpCaseSensitive;
            return Column;
        }
    }
}
