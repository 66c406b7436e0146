/*
 * Read-only cells a column computes for one fetch, built from a list, a single cell, or none.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SeoTools.Spider.Columns
{
    public class ColumnResult : ReadOnlyCollection<CellResult>
    {
        public ColumnResult(IList<CellResult> list) : base(list)
        {
        }

        public ColumnResult(CellResult result) : base(new[] { result })
        {
        }

        public ColumnResult() : base(new CellResult[] { })
        {
        }
    }
}
