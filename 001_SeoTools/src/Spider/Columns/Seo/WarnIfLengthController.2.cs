using SeoTools.Spider.Columns.Seo;
using SeoToolsUI.Spider.Columns.Html;

namespace SeoTools.Spider.Columns.Seo
{
    /// <summary>
    /// Works for any WarnIfLengthColumn that has a parameterless constructor. It copies the header
    /// and the warning settings to the model and back.
    /// </summary>
    public class WarnIfLengthController<TColumn> : ColumnControllerBase<TColumn, UIWarnIfLengthColumn>
            where TColumn : WarnIfLengthColumn, new()
    {
        public WarnIfLengthController(TColumn column) : base(column)
        {
            var model = new UIWarnIfLengthColumn();
            model.DisplayHeader = Column.GetHeader(true);
            model.Header = Column.Header;
            model.IsWarnEnabled = Column.WarnIfLengthEnabled;
            model.WarnIfLengthMin = Column.WarnIfLengthMin;
            model.WarnIfLengthMax = Column.WarnIfLengthMax;

            Model = model;
        }

        public override TColumn GetColumn()
        { 
            Column.Header = Model.Header;
            // The enable flag and both bounds are written back as they are, with no check that the
            // minimum is below the maximum.
            Column.WarnIfLengthEnabled = Model.IsWarnEnabled;
            Column.WarnIfLengthMin = Model.WarnIfLengthMin;
            Column.WarnIfLengthMax = Model.WarnIfLengthMax;

            return Column; 
        }        
    }
}
