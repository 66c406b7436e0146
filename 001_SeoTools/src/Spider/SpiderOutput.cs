/*
 * Writes crawl results into a new worksheet of the running Excel instance: one bold header row,
 * then blocks of data rows appended below it. Both writing methods call Initialize first, so the
 * header and every row land on the same lazily created sheet. Each Write places its block at a
 * shared next-row counter and moves that counter past the tallest column. It does this under a
 * lock, so concurrent writes never overlap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using SeoTools.Spider.Columns;
using SeoTools.Utils;

namespace SeoTools.Spider {
    public class SpiderOutput {
        private readonly string _reportName;
        private Worksheet _worksheet;
        /// <summary>
        /// Next free sheet row. It starts at 2 because row 1 holds the header.
        /// </summary>
        private int _curRow = 2;
        private readonly object _writeLock = new object();
        public SpiderOutput(string reportName) {
            _reportName = reportName ?? throw new ArgumentNullException(nameof(reportName));
        }

        public void Initialize() {
            // Only the first call creates a sheet, and later calls reuse it.
            if (_worksheet != null) return;
            Application excelApplication = SeoToolsFunctions.ExcelApplication;
            // Uses the active workbook, or adds a new workbook when none is active.
            Workbook workbook = excelApplication.ActiveWorkbook ?? excelApplication.Workbooks.Add();
            _worksheet = workbook.Worksheets.Add();
            _worksheet.Name = _reportName.GetAvailableTabName();
        }

        public void WriteHeader(IList<IColumn> columns) {
            Initialize();
            for (int i = 0; i < columns.Count; i++) {
                dynamic c = _worksheet.Cells[1, i + 1];
                c.ColumnWidth = columns[i].GetWidth();
                c.Formula = columns[i].GetHeader(false);
                c.Font.Bold = true;
            }
        }

        /// <summary>
        /// Results are indexed by column, then by row, and columns may hold different counts.
        /// Example: with _curRow 2 and columns of 1 and 3 results, rows 2 to 4 are filled and
        /// _curRow becomes 5. With no results at all, _curRow still advances by one.
        /// </summary>
        public void Write(IList<ColumnResult> columnsResults, CancellationToken cancelToken) {
            Initialize();
            lock (_writeLock) {
                // The cancellation check sits inside the lock, so once a writer holds the lock
                // after cancellation, it writes nothing.
                if (cancelToken.IsCancellationRequested) return;
                int lastUsedRow = _curRow;
                for (int colIndex = 0; colIndex < columnsResults.Count; colIndex++) {
                    for (int rowIndex = 0; rowIndex < columnsResults[colIndex].Count; rowIndex++) {
                        int sheetRow = _curRow + rowIndex;
                        Range cell = _worksheet.Cells[sheetRow, colIndex + 1];
                        CellResult result = columnsResults[colIndex][rowIndex];
                        // When an error is present it replaces the value, converted by ToComError.
                        cell.Value = result.Error == null ? result.Value : result.Error.ToComError();
                        // Removes any comment already on the cell before the warning or the
                        // comment is added.
                        cell.ClearComments();
                        if (!String.IsNullOrEmpty(result.Warning)) {
                            // A warning shows as a light pink fill plus a cell comment holding the
                            // warning text.
                            cell.Interior.Color = ColorTranslator.ToOle(Color.LightPink);
                            cell.AddComment(String.IsNullOrWhiteSpace(result.Comment)
                                ? result.Warning
                                : result.Warning + "\n" + result.Comment);
                        } else if (!String.IsNullOrWhiteSpace(result.Comment)) {
                            cell.AddComment(result.Comment);
                        }
                        if (!String.IsNullOrWhiteSpace(result.NumberFormat)) {
                            cell.NumberFormat = result.NumberFormat;
                        }
                        lastUsedRow = Math.Max(lastUsedRow, sheetRow);
                    }
                }
                _curRow = lastUsedRow + 1;
            }
        }
    }
}
