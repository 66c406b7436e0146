using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SeoToolsUI.MVVM;
using SeoToolsUI.Spider.Columns;

namespace SeoTools.Spider.Columns
{
  /// <summary>
  /// Keeps columnControllers and Model.SelectedColumns in step. Each selected UI column must have
  /// exactly one controller, or Single throws.
  /// </summary>
  public class ColumnsController
  {
    private readonly IControllersFactory columnsFactory;
    private List<IColumnController> columnControllers;
    private readonly UISpiderColumns uiColumns;

    public UISpiderColumns Model
    {
      get
      {
        return this.uiColumns;
      }
    }

    public ColumnsController(IEnumerable<ColumnMetadata> availableColumnTypes, IControllersFactory columnsFactory, IEnumerable<Column> availableColumns = null)
    {
      if (availableColumnTypes == null)
        throw new ArgumentNullException(nameof (availableColumnTypes));
      if (columnsFactory == null)
        throw new ArgumentNullException(nameof (columnsFactory));
      this.columnsFactory = columnsFactory;
      DelegateCommand addSelectedColumnCommand = new DelegateCommand(new Action<object>(this.AddSelectedColumn), (Func<object, bool>) (_ => this.Model.SelectedAvailableColumnType != null));
      DelegateCommand removeSelectedColumnCommand = new DelegateCommand(new Action<object>(this.RemoveSelectedColumn), (Func<object, bool>) (_ => this.Model.SelectedSelectedColumn != null));
      DelegateCommand selectedColumnMoveUpCommand = new DelegateCommand(new Action<object>(this.SelectedColumnMoveUp), (Func<object, bool>) (_ => this.CanMoveSelectedColumnUp()));
      DelegateCommand selectedColumnMoveDownCommand = new DelegateCommand(new Action<object>(this.SelectedColumnMoveDown), (Func<object, bool>) (_ => this.CanMoveSelectedColumnDown()));
      UISpiderColumns spiderColumns = new UISpiderColumns((ICommand) addSelectedColumnCommand, (ICommand) removeSelectedColumnCommand, (ICommand) selectedColumnMoveUpCommand, (ICommand) selectedColumnMoveDownCommand);
      // Types are sorted by group Order, then by column name within a group.
      spiderColumns.AvailableColumnTypes = new System.Collections.ObjectModel.ObservableCollection<UISpiderColumnType>(Enumerable.ThenBy<ColumnMetadata, string>(Enumerable.OrderBy<ColumnMetadata, int>(availableColumnTypes, (Func<ColumnMetadata, int>) (x => x.Group.Order)), (Func<ColumnMetadata, string>) (x => x.Name)).Select<ColumnMetadata, UISpiderColumnType>(new Func<ColumnMetadata, UISpiderColumnType>(this.CreateUISpiderColumnType)));
      this.uiColumns = spiderColumns;
      // columnControllers is only created by SetColumns, so it must be called before any column is
      // added.
      if (availableColumns == null)
        return;
      this.SetColumns(availableColumns);
    }

    private UISpiderColumnType CreateUISpiderColumnType(ColumnMetadata columnMetadata)
    {
      // This command adds without moving the available-type selection onward.
      DelegateCommand addColumnCommand = new DelegateCommand((Action<object>) (_ => this.AddColumn(false)), (Func<object, bool>) null);
      UISpiderColumnType uiSpiderColumnType = new UISpiderColumnType(addColumnCommand)
      {
        Name = columnMetadata.Name,
        ToolTip = columnMetadata.ToolTip
      };
      UISpiderColumnTypeGroup spiderColumnTypeGroup1 = new UISpiderColumnTypeGroup();
      spiderColumnTypeGroup1.Name = columnMetadata.Group.Name;
      spiderColumnTypeGroup1.Order = columnMetadata.Group.Order;
      UISpiderColumnTypeGroup spiderColumnTypeGroup2 = spiderColumnTypeGroup1;
      uiSpiderColumnType.Group = spiderColumnTypeGroup2;
      return uiSpiderColumnType;
    }

    public IEnumerable<Column> GetColumns()
    {
      // Lazy: headers are copied back from the UI as the result is enumerated, not when this is
      // called.
      return this.Model.SelectedColumns.Select<UISpiderColumn, Column>(new Func<UISpiderColumn, Column>(this.UIColumnToColumn));
    }

    public void SetColumns(IEnumerable<Column> columns)
    {
      if (columns == null)
        throw new ArgumentNullException(nameof (columns));
      // Columns whose name the factory cannot handle, and null controllers, are dropped. The
      // result may hold fewer columns than were passed in, in the same order.
      this.columnControllers = Enumerable.ToList<IColumnController>(Enumerable.Where<IColumnController>(Enumerable.Select<Column, IColumnController>(Enumerable.Where<Column>(columns, (Func<Column, bool>) (column => this.columnsFactory.CanCreate(column))), (Func<Column, IColumnController>) (this.columnsFactory.Create)), (Func<IColumnController, bool>) (x => x != null)));
      this.Model.SelectedColumns = new System.Collections.ObjectModel.ObservableCollection<UISpiderColumn>((IEnumerable<UISpiderColumn>) Enumerable.Select<IColumnController, UISpiderColumn>((IEnumerable<IColumnController>) this.columnControllers, (Func<IColumnController, UISpiderColumn>) (x => x.Model)));
    }

    private void AddColumn(bool atEnd)
    {
      IColumnController columnController = this.columnsFactory.Create(this.Model.SelectedAvailableColumnType.Name);
      // Add to both lists together so UIColumnToColumn finds exactly one match.
      this.columnControllers.Add(columnController);
      this.Model.SelectedColumns.Add(columnController.Model);
      this.Model.SelectedSelectedColumn = columnController.Model;
      if (!atEnd)
        return;
      // Advance to the next type, clamped at the last one. With 10 types, index 9 stays at 9.
      int index = this.Model.AvailableColumnTypes.IndexOf(this.Model.SelectedAvailableColumnType);
      this.Model.SelectedAvailableColumnType = this.Model.AvailableColumnTypes[Math.Min(index + 1, this.Model.AvailableColumnTypes.Count - 1)];
    }

    private void RemoveSelectedColumn()
    {
      int index = this.Model.SelectedColumns.IndexOf(this.Model.SelectedSelectedColumn);
      // The remove command is only enabled while a column is selected.
      IColumnController columnController = Enumerable.Single<IColumnController>((IEnumerable<IColumnController>) this.columnControllers, (Func<IColumnController, bool>) (x => x.Model == this.Model.SelectedSelectedColumn));
      this.columnControllers.Remove(columnController);
      this.Model.SelectedColumns.Remove(columnController.Model);
      // Keep the same position, or step back if the last column was removed. Removing index 2 of 3
      // selects index 1. An emptied list gives -1 and so no selection.
      if (index >= this.Model.SelectedColumns.Count)
        index = this.Model.SelectedColumns.Count - 1;
      this.Model.SelectedSelectedColumn = index > -1 ? this.Model.SelectedColumns[index] : (UISpiderColumn) null;
    }

    private bool CanMoveSelectedColumnUp()
    {
      // IndexOf gives -1 when nothing is selected, so this is false.
      return this.Model.SelectedColumns.IndexOf(this.Model.SelectedSelectedColumn) > 0;
    }

    private bool CanMoveSelectedColumnDown()
    {
      int index = this.Model.SelectedColumns.IndexOf(this.Model.SelectedSelectedColumn);
      return index > -1 && index < this.Model.SelectedColumns.Count - 1;
    }

    /// <summary>
    /// Callers check CanMove first, so index + move stays in range.
    /// </summary>
    private void SelectedColumnMove(int move)
    {
      UISpiderColumn selectedSelectedColumn = this.Model.SelectedSelectedColumn;
      int index = this.Model.SelectedColumns.IndexOf(selectedSelectedColumn);
      this.Model.SelectedColumns.RemoveAt(index);
      this.Model.SelectedColumns.Insert(index + move, selectedSelectedColumn);
      // Reselect the moved column, which the remove and insert briefly took out of the list.
      this.Model.SelectedSelectedColumn = selectedSelectedColumn;
    }

    private void AddSelectedColumn(object obj)
    {
      this.AddColumn(true);
    }

    private void RemoveSelectedColumn(object obj)
    {
      this.RemoveSelectedColumn();
    }

    private void SelectedColumnMoveUp(object obj)
    {
      this.SelectedColumnMove(-1);
    }

    private void SelectedColumnMoveDown(object obj)
    {
      this.SelectedColumnMove(1);
    }

    private Column UIColumnToColumn(UISpiderColumn column)
    {
      return Enumerable.Single<IColumnController>((IEnumerable<IColumnController>) this.columnControllers, (Func<IColumnController, bool>) (x => x.Model == column)).GetColumn();
    }
  }
}
