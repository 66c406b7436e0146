using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace SeoTools
{
    /// <summary>
    /// Holds at most one model per workbook; the lock is static, so every instance shares it.
    /// </summary>
    internal class WorkbookModels
    {
        private static readonly object Monitor = new object();

        private readonly Dictionary<Workbook, WorkbookModel> _workbookModels =
            new Dictionary<Workbook, WorkbookModel>();

        internal void RemoveModel(Workbook wb)
        {
            lock (Monitor)
            {
                if (!_workbookModels.ContainsKey(wb))
                    return;
                {
                    _workbookModels[wb] = null;
                    _workbookModels.Remove(wb);
                }
            }
        }

        /// <summary>
        /// Repeated calls keep the first model.
        /// </summary>
        internal void EnsureModel(Workbook wb)
        {
            lock (Monitor)
            {
                if (_workbookModels.ContainsKey(wb)) return;

                _workbookModels.Add(wb,new WorkbookModel(wb));

            }
        }

        /// <summary>
        /// Null until EnsureModel has run for wb, or after RemoveModel.
        /// </summary>
        internal WorkbookModel GetModel(Workbook wb)
        {
            lock (Monitor)
            {
                var model = _workbookModels.ContainsKey(wb) ? _workbookModels[wb] : null;
                return model;
            }
        }
    }
}
