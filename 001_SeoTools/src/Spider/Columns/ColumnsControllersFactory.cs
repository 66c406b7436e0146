/*
 * Registers two functions under each column name: one builds a new column, and one wraps a column
 * in its controller. The two maps are always filled and cleared together, and CanCreate requires
 * the name in both. Creating a controller by name chains the two functions: it builds a new
 * column, then its controller. The Create methods are explicit interface members, so callers reach
 * them only through IColumnsFactory or IControllersFactory.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Spider.Columns
{
    public class ColumnsControllersFactory : IColumnsFactory, IControllersFactory
    {
        private readonly IDictionary<string, Func<Column>> _columnFactories = new Dictionary<string, Func<Column>>();
        private readonly IDictionary<string, Func<Column, IColumnController>> _controllerFactories = 
            new Dictionary<string, Func<Column, IColumnController>>();

        public void Add(string name, Func<Column> columnFactory, Func<Column, IColumnController> columnController)
        {
            // Because both maps always hold the same keys, a duplicate name makes the first Add
            // throw and leaves both maps unchanged.
            _columnFactories.Add(name, columnFactory);
            _controllerFactories.Add(name, columnController);
        }

        public bool CanCreate(string name)
        {
            return _columnFactories.ContainsKey(name) && 
                   _controllerFactories.ContainsKey(name);
        }

        public bool CanCreate(Column column)
        {
            return CanCreate(column.Name);
        }

        public void Clear()
        {
            _columnFactories.Clear();
            _controllerFactories.Clear();
        }

        Column IColumnsFactory.Create(string name)
        {
            // An unknown name throws KeyNotFoundException, so callers check CanCreate first, as
            // SetColumns does.
            return _columnFactories[name].Invoke();
        }

        IColumnController IControllersFactory.Create(Column column)
        {
            return _controllerFactories[column.Name].Invoke(column);
        }

        IColumnController IControllersFactory.Create(string name)
        {
            return _controllerFactories[name].Invoke(_columnFactories[name].Invoke());
        }
    }
}
