/*
 * Keeps the user's chosen crawl-result columns in step between a bindable UI model and a parallel
 * list of per-column controllers. The constructor builds the list of available column types from
 * metadata and wires four commands: add, remove, move up and move down. Each command's enable
 * check reads the model's current selections. SetColumns fills both lists from saved columns, and
 * must run before any command or GetColumns is used. Select, Remove and Move then edit the lists,
 * and GetColumns reads them back in the order the user arranged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SeoToolsUI.MVVM;
using SeoTools.Utils;
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
    public class ColumnsController
    {
        private readonly IControllersFactory _controllersFactory;
        /// <summary>
        /// Holds one controller per entry in Model.SelectedColumns. It is assigned only in
        /// SetColumns. Move does not reorder it, so only which controllers it holds matters;
        /// lookups match a controller to its model entry by reference.
        /// </summary>
        private List<IColumnController> _columnControllers;

        public UISpiderColumns Model
        {
            get;
        }

        public ColumnsController(
            IEnumerable<ColumnMetadata> columnsMetadata,
            IControllersFactory controllersFactory,
            IEnumerable<Column> initialColumns = null)
        {
            if (columnsMetadata == null)
            {
                throw new ArgumentNullException(nameof(columnsMetadata));
            }

            if (controllersFactory == null)
            {
                throw new ArgumentNullException(nameof(controllersFactory));
            }

            _controllersFactory = controllersFactory;

            // The add command adds the highlighted available type and moves the highlight on. The
            // remove command deletes the highlighted selected column. The move commands shift that
            // column by one place, and CanUp and CanDown decide when they are enabled.
            Model = new UISpiderColumns(
                new DelegateCommand(
                    _ => Select(true),
                    _ => Model.SelectedAvailableColumnType != null),
                new DelegateCommand(
                    _ => Remove(),
                    _ => Model.SelectedSelectedColumn != null),
                new DelegateCommand(
                    _ => Move(-1),
                    _ => CanUp()),
                new DelegateCommand(
                    _ => Move(1),
                    _ => CanDown()))
            {
                // Sorting by group order and then by name keeps the types of one group together.
                // Each type also gets its own command, which calls Select(false): it adds the type
                // but leaves the highlight where it is.
                AvailableColumnTypes = new ObservableCollection<UISpiderColumnType>(
                columnsMetadata
                    .OrderBy(col => col.Group.Order)
                    .ThenBy(col => col.Name)
                    .Select(col => new UISpiderColumnType(
                        new DelegateCommand(_ => Select(false)))
                    {
                        Name = col.Name,
                        ToolTip = col.ToolTip,
                        Group = new UISpiderColumnTypeGroup
                        {
                            Name = col.Group.Name,
                            Order = col.Group.Order
                        }
                    }))
            };

            if (initialColumns != null)
            {
                SetColumns(initialColumns);
            }
        }

        public IEnumerable<Column> GetColumns()
        {
            // Output order follows Model.SelectedColumns, which is the order Move arranges. Single
            // throws if a model entry has no matching controller, or more than one.
            return Model.SelectedColumns.Select(col =>
                (_columnControllers.Single(controller => controller.Model == col)).GetColumn());
        }

        public void SetColumns(IEnumerable<Column> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException(nameof(columns));
            }

            // Saved columns with a name the factory does not know are dropped without an error,
            // and so are null controllers. The result can therefore be shorter than the input.
            _columnControllers = (
                from col in columns
                where _controllersFactory.CanCreate(col)
                select _controllersFactory.Create(col))
                .Where(controller => controller != null)
                .ToList();

            Model.SelectedColumns = new ObservableCollection<UISpiderColumn>(
                _columnControllers.Select(c => c.Model));
        }

        private void Select(bool moveCur)
        {
            UISpiderColumnType selectedColumn = Model.SelectedAvailableColumnType;
            // Builds a fresh column from the type name, so adding the same type twice gives two
            // independent columns.
            IColumnController controller = _controllersFactory.Create(selectedColumn.Name);
            _columnControllers.Add(controller);
            Model.SelectedColumns.Add(controller.Model);
            Model.SelectedSelectedColumn = controller.Model;

            if (moveCur)
            {
                // Example: with 5 types and index 2 highlighted, the highlight moves to index 3.
                // At index 4, Math.Min keeps it at 4, the last item.
                int selectedIndex = Model.AvailableColumnTypes.IndexOf(Model.SelectedAvailableColumnType);
                selectedIndex = Math.Min(selectedIndex + 1, Model.AvailableColumnTypes.Count - 1);
                Model.SelectedAvailableColumnType = Model.AvailableColumnTypes[selectedIndex];
            }
        }

        private void Remove()
        {
            // The index is read before removal so that the selection can stay at the same position
            // afterwards.
            int selectedIndex = Model.SelectedColumns.IndexOf(Model.SelectedSelectedColumn);
            IColumnController c = _columnControllers.Single(controller => controller.Model == Model.SelectedSelectedColumn);
            _columnControllers.Remove(c);
            Model.SelectedColumns.Remove(c.Model);
            // Example: removing index 2 of 3 items leaves 2 items, so the selection falls back to
            // index 1. Removing the only item gives -1, and the selection is cleared.
            selectedIndex = selectedIndex < Model.SelectedColumns.Count
                ? selectedIndex
                : Model.SelectedColumns.Count - 1;
            Model.SelectedSelectedColumn = selectedIndex > -1
                ? Model.SelectedColumns[selectedIndex]
                : null;
        }

        private bool CanUp()
        {
            // IndexOf returns -1 when nothing is selected, so this also disables the command in
            // that case.
            return Model.SelectedColumns.IndexOf(Model.SelectedSelectedColumn) > 0;
        }

        private bool CanDown()
        {
            int selectedIndex = Model.SelectedColumns.IndexOf(Model.SelectedSelectedColumn);
            return selectedIndex > -1 && selectedIndex < Model.SelectedColumns.Count - 1;
        }

        /// <summary>
        /// by is -1 or 1, and CanUp or CanDown keeps index + by within range. Example: moving index
        /// 3 by -1 removes the item and inserts it again at 2. The selection is then set again so
        /// the moved item stays highlighted.
        /// </summary>
        private void Move(int by)
        {
            UISpiderColumn selectedColumn = Model.SelectedSelectedColumn;
            int index = Model.SelectedColumns.IndexOf(selectedColumn);
            Model.SelectedColumns.RemoveAt(index);
            Model.SelectedColumns.Insert(index + by, selectedColumn);
            Model.SelectedSelectedColumn = selectedColumn;
        }
    }
}
