using Microsoft.Office.Interop.Excel;
using SeoTools.Spider.Columns;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace SeoTools.Spider
{
    /// <summary>
    /// Writes crawl results to one worksheet: headers in row 1, and data appended from row 2
    /// downward, one sheet column per result column.
    /// </summary>
    public class SpiderOutput
    {
        private readonly string _name;

        private Worksheet _worksheet;

        //Row number where to write the data
        private int _row = 2;

        private readonly object syncRoot = new object();

        public SpiderOutput(string name)
        {
            _name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public void Initialize()
        {
            // A worksheet that already exists is renamed and reused, and _row is not reset, so
            // later rows are appended below the earlier ones.
            if (_worksheet != null) //We had some progress in a previous spider, then we start a new one
            {
                _worksheet.Name = ExcelUtils.GetAvailableTabName(_name); //We rename with a new name
                return;
            }

            var app = SeoToolsFunctions.ExcelApplication;
            // If no workbook is open, a new one is created to hold the report.
            var activeWorkBook = app.ActiveWorkbook ?? app.Workbooks.Add();
            _worksheet = activeWorkBook.Worksheets.Add();
        }

        public void WriteHeader(IList<IColumn> columns)
        {
            Initialize();

            if (_worksheet == null) return;

            for (var i = 0; i < columns.Count; i++)
            {
                dynamic rng = _worksheet.Cells[1, i + 1];
                rng.ColumnWidth = columns[i].GetWidth();
                rng.Value = columns[i].GetHeader(false);
            }
        }

        public void Write(IList<ColumnResult> columnsResults, CancellationToken cancelToken)
        {
            // The lock makes concurrent Write calls take separate, non-overlapping row blocks.
            lock (syncRoot)
            {
                if (_worksheet == null)
                {
                    Initialize();
                }

                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }

                // Despite its name, this tracks the lowest row written. If no cells are written,
                // _row still advances by one.
                var column = _row;

                for (var i = 0; i < columnsResults.Count; i++)
                {
                    for (var j = 0; j < columnsResults[i].Count; j++)
                    {
                        // The items of result i fill consecutive rows starting at _row, in sheet
                        // column i + 1.
                        var cell = _row + j;
                        Microsoft.Office.Interop.Excel.Range rng = _worksheet.Cells[cell, i + 1];

                        var res = columnsResults[i][j];
                        rng.Value = res.Error == null ? res.Value : ExcelUtils.ToComError(res.Error);

                        // Excel's AddComment fails on a cell that already has a comment, so any
                        // existing comment is removed first.
                        rng.ClearComments();

                        if (!string.IsNullOrWhiteSpace(res.Comment))
                        {
                            rng.AddComment(res.Comment);
                        }

                        if (!string.IsNullOrEmpty(res.Warning))
                        {
                            rng.ClearComments();
                            rng.AddComment(string.IsNullOrWhiteSpace(res.Comment) ? res.Warning : res.Comment + Environment.NewLine + res.Warning);
                            rng.Interior.Color = ColorTranslator.ToOle(Color.LightPink);
                        }

                        if (!string.IsNullOrWhiteSpace(res.NumberFormat))
                        {
                            rng.NumberFormat = res.NumberFormat;
                        }

                        // For example, with _row = 2 and results of 3 and 1 items, rows 2–4 are
                        // written and _row becomes 5.
                        column = Math.Max(column, cell);
                    }
                }

                _row = column + 1;
            }
        }
    }
}
