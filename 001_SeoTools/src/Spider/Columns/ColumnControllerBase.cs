/*
 * Base class for per-column controllers, each pairing a typed column with its typed UI model. The
 * Model setter moves the PropertyChanged subscription from the old model to the new one. That
 * keeps header edits in the UI flowing into the column, and the computed display header flowing
 * back. Subclasses set Model and implement GetColumn, and the explicit interface members hand
 * both, untyped, to ColumnsController.
 */
using System;
using System.ComponentModel;
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
    public abstract class ColumnControllerBase<TColumn, TUIColumn> : IColumnController
        where TColumn : Column
        where TUIColumn : UISpiderColumn
    {
        protected ColumnControllerBase(TColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException(nameof(column));
            }

            Column = column;
        }

        UISpiderColumn IColumnController.Model => Model;

        public abstract TColumn GetColumn();

        Column IColumnController.GetColumn()
        {
            return GetColumn();
        }

        public TUIColumn Model
        {
            get => _model;
            protected set
            {
                // Skipping the same instance avoids subscribing twice. Unsubscribing the old model
                // stops it from still writing edits into this column.
                if (_model == value)
                {
                    return;
                }

                if (_model != null)
                {
                    _model.PropertyChanged -= OnModelPropertyChanged;
                }

                _model = value;

                if (_model != null)
                {
                    _model.PropertyChanged += OnModelPropertyChanged;
                }
            }
        }

        protected TColumn Column
        {
            get;
        }

        /// <summary>
        /// Only Header changes are synced here; subclasses can override to handle more properties.
        /// Setting DisplayHeader does not re-enter this branch, because only a Header change is
        /// handled.
        /// </summary>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UISpiderColumn.Header))
            {
                Column.Header = Model.Header;
                Model.DisplayHeader = Column.GetHeader(true);
            }
        }

        private TUIColumn _model;
    }
}
