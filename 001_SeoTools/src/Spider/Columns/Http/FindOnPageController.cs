/*
 * Connects a FindOnPageColumn to its settings model. The constructor fills the model from the
 * column. A change of mode or item is pushed into the column at once, so the regenerated header
 * can be shown. GetColumn copies every field back into the column.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SeoToolsUI.Spider.Columns.Page;

namespace SeoTools.Spider.Columns.Http
{
    public class FindOnPageController : ColumnControllerBase<FindOnPageColumn,UIFindOnPageColumn>
    {
        public FindOnPageController(FindOnPageColumn column) : base(column)
        {
            // Header and Separator start from the column; a column still on its bare name gets the
            // header built from its item and mode. The separator box starts hidden.
            Model = new UIFindOnPageColumn
            {
                DisplayHeader = Column.GetHeader(true),
                Header = Column.Header == FindOnPageColumn.ColumnName ? "FindOnPage." + Column.Item + "." + Column.OutputMode : Column.Header,
                Separator = Column.Separator,
                ShowSeparator = "Hidden",
                OutputMode = (UIFindOnPageColumn.Mode)Column.OutputMode,
                Items = new ObservableCollection<string>(Column.Items),
                SelectedItem = Column.Item
            };

        }


        public override FindOnPageColumn GetColumn()
        {
            Column.Header = Model.Header;
            var separator = Model.Separator?.Trim();
            // A blank or whitespace-only separator is stored as null, which Calculate replaces
            // with a comma.
            Column.Separator = !String.IsNullOrWhiteSpace(separator) ? separator : null;
            Column.ShowSeparator = Model.ShowSeparator;
            Column.Item = Model.SelectedItem;
            Column.OutputMode = (FindOnPageColumn.Mode)Model.OutputMode;

            return Column;
        }


        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            if (e.PropertyName == "OutputMode" || e.PropertyName == "SelectedItem")
            {
                // The separator box is visible only in Delimited mode.
                Model.ShowSeparator = Model.OutputMode.ToString() == "Delimited" ? "Visible" : "Hidden";
                Column.OutputMode = (FindOnPageColumn.Mode)Model.OutputMode;
                Column.Item = Model.SelectedItem;
           
                // OutputMode and Item are assigned first so the column rebuilds its header; the
                // model then displays that header.
                Model.Header = Column.GetHeader(true);
            }
        }
    }
}
