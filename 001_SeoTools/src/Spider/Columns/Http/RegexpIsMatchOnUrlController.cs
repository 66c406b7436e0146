/*
 * Binds a RegexpIsMatchOnUrlColumn to its editor model. The pattern, case flag and header are
 * copied into the model on construction and back onto the same column in GetColumn. Nothing reacts
 * to edits in between, so changes take effect only when GetColumn is called.
 */

namespace SeoTools.Spider.Columns.Http
{
	public class RegexpIsMatchOnUrlController : ColumnControllerBase<RegexpIsMatchOnUrlColumn, SeoToolsUI.Spider.Columns.Misc.UIRegexpIsMatchOnUrlColumn>
	{
		public RegexpIsMatchOnUrlController(RegexpIsMatchOnUrlColumn column)
			: base(column)
		{
			Model = new SeoToolsUI.Spider.Columns.Misc.UIRegexpIsMatchOnUrlColumn
			{
				DisplayHeader = Column.GetHeader(asLabel: true),
				Header = Column.Header,
				Regexp = Column.Regexp,
				RegexpCaseSensitive = Column.RegexpCaseSensitive
			};
		}

		public override RegexpIsMatchOnUrlColumn GetColumn()
		{
			Column.Header = Model.Header;
			Column.Regexp = Model.Regexp;
			Column.RegexpCaseSensitive = Model.RegexpCaseSensitive;
			return Column;
		}
	}
}
