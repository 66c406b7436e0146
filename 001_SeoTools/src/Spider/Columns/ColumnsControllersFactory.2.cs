using System;
using System.Collections.Generic;

namespace SeoTools.Spider.Columns
{
  public class ColumnsControllersFactory : IColumnsFactory, IControllersFactory
  {
    private readonly IDictionary<string, Func<Column>> columnsByName = (IDictionary<string, Func<Column>>) new Dictionary<string, Func<Column>>();
    private readonly IDictionary<string, Func<Column, IColumnController>> columnControllersByName = (IDictionary<string, Func<Column, IColumnController>>) new Dictionary<string, Func<Column, IColumnController>>();

    /// <summary>
    /// Names must be unique. A repeated name makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public void Add(string name, Func<Column> columnFactory, Func<Column, IColumnController> columnController)
    {
      this.columnsByName.Add(name, columnFactory);
      this.columnControllersByName.Add(name, columnController);
    }

    public bool CanCreate(string name)
    {
      // A name counts only if both a column and a controller factory are registered for it.
      return this.columnsByName.ContainsKey(name) && this.columnControllersByName.ContainsKey(name);
    }

    public bool CanCreate(Column column)
    {
      return this.CanCreate(column.Name);
    }

    Column IColumnsFactory.Create(string name)
    {
      return this.columnsByName[name]();
    }

    /// <summary>
    /// An unregistered name throws KeyNotFoundException, so check CanCreate first.
    /// </summary>
    IColumnController IControllersFactory.Create(Column column)
    {
      return this.columnControllersByName[column.Name](column);
    }

    IColumnController IControllersFactory.Create(string name)
    {
      // Builds a fresh column and wraps it in its controller.
      return this.columnControllersByName[name](this.columnsByName[name]());
    }

    public void Clear()
    {
      this.columnsByName.Clear();
      this.columnControllersByName.Clear();
    }
  }
}
