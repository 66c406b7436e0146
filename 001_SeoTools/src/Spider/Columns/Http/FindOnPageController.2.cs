using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using SeoToolsUI.Spider.Columns.Page;
using SeoToolsUI.UI;

namespace SeoTools.Spider.Columns.Http
{
    /// <summary>
    /// Copies settings between the panel model and FindOnPageColumn.
    /// </summary>
    public class FindOnPageController : ColumnControllerBase<FindOnPageColumn, UIFindOnPageColumn>
    {
        public FindOnPageController(FindOnPageColumn column) : base(column)
        {
            Model = new UIFindOnPageColumn()
                    {
                        DisplayHeader = Column.GetHeader(true),
                        Header = SeoToolsConfig.dse,
                        Separator = SeoToolsConfig.dsf,
                        ShowSeparator = SeoToolsConfig.dpb,
                        OutputMode = (UIFindOnPageColumn.Mode)Column.OutputMode,
                        Items = new ObservableCollection<string>(Column.Items),
                        SelectedItem = Column.Item
                    };
        }

        public override FindOnPageColumn GetColumn()
        {
            // Header is set before OutputMode and Item, whose setters may overwrite it when they
            // change.
            Column.Header = Model.Header;

            var s = Model.Separator?.Trim();
            // A blank separator becomes null, so Calculate uses its default separator.
            Column.Separator = string.IsNullOrWhiteSpace(s) ? null : s;
            Column.ShowSeparator = Model.ShowSeparator;
            Column.OutputMode = (FindOnPageColumn.Mode)Model.OutputMode;
            Column.Item = Model.SelectedItem;

            return Column;
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName == SeoToolsConfig.dkd || e.PropertyName == SeoToolsConfig.dpc)
            {
                // The separator field is shown only for the one mode that joins values.
                Model.ShowSeparator = Model.OutputMode.ToString() == SeoToolsConfig.dov 
                    ? SeoToolsConfig.dpb : SeoToolsConfig.dse;

                // The column is updated before its header is read, so the preview reflects the new
                // choice.
                Column.OutputMode = (FindOnPageColumn.Mode)Model.OutputMode;
                Column.Item = Model.SelectedItem;
                Model.Header = Column.GetHeader(true);
            }
        }
    }
}
