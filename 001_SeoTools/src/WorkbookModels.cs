/*
 * Keeps one WorkbookModel per open workbook, keyed by the Interop Workbook object: a model is
 * created on the first add, looked up while the workbook is open, and dropped when it is removed.
 * Every operation takes the same static lock, so all instances of this class share it.
 */
using SeoTools.Utils;
using System.Collections.Generic;

namespace SeoTools
{
    internal class WorkbookModels
    {
        private readonly Dictionary<Microsoft.Office.Interop.Excel.Workbook, WorkbookModel> _workbookModelsByBookName = new Dictionary<Microsoft.Office.Interop.Excel.Workbook, WorkbookModel>();

        internal void AddIfNotPresent(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            lock (LockObject)
            {
                // Adding a workbook that is already present does nothing, so the first model
                // created for it is kept.
                if (_workbookModelsByBookName.ContainsKey(workbook)) return;
                _workbookModelsByBookName.Add(workbook, new WorkbookModel(workbook));
            }
        }

        /// <summary>
        /// This is done in order to clear the Workbook model when the Workbook is closed
        /// </summary>
        /// <param name="workbook"></param>
        internal void Remove(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            lock (LockObject)
            {
                if (_workbookModelsByBookName.ContainsKey(workbook))
                {
                    _workbookModelsByBookName[workbook] = null;
                    _workbookModelsByBookName.Remove(workbook);
                }
            }
        }

        internal WorkbookModel GetWorkbookModel(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            lock (LockObject)
            {
                // Returns null for a workbook that was never added or has been removed.
                return _workbookModelsByBookName.ContainsKey(workbook) ? _workbookModelsByBookName[workbook] : null;
            }
        }

        private static readonly object LockObject = new object();
    }
}
