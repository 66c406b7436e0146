/*
 * Keeps the state of one spreadsheet table through two workbook names, one on the cell holding the
 * formula and one on the output range, both keyed by a generated id. A table comes either from
 * fresh formula output, which writes the cells, or from saved settings, which looks the names up
 * again and deletes the table if either name is gone. CheckIfMoved compares the output range's
 * current top-left address with the stored one and rewrites that address inside the formula when
 * they differ. DeleteTable removes the names and, for DumpTo tables, also clears the cells.
 */
using Microsoft.Office.Interop.Excel;
using SeoTools.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SeoTools
{
    public class Table
    {
        internal const string SeoToolsTablePrefix = "SeoToolsUdfTable";
        internal const string SeoToolsTableUdfPrefix = "SeoToolsUdfTableSource";

        internal TableTypeEnum TableType { get; }
        internal string TableId { get; set; }

        internal Name UdfName { get; set; }

        internal Name TableName { get; set; }
        internal string TableStartAddressA1 { get; set; }

        internal SeoToolsSheetId SeoToolsSheetId { get; set; }

        /// <summary>
        /// Each name is a prefix plus the 32-hex-digit id, so every table gets its own pair; the
        /// udf prefix begins with the table prefix.
        /// </summary>
        internal string TableNameString => SeoToolsTablePrefix + this.TableId;

        internal string UdfNameString => SeoToolsTableUdfPrefix + this.TableId;

        private const bool ShowExcelNames = false;

        internal bool OriginIsUdf { get; }
        internal bool MarkedForDeletion { get; set; }
        internal bool MarkedForSerialization { get; set; }
        /// <summary>
        /// Holds the rewritten formula text, which CheckIfMoved sets just before it writes that
        /// formula back.
        /// </summary>
        internal string SkipRebuildForFormula { get; set; }

        internal Table(TableTypeEnum tableType, Range tableRange, Range udfRange, Object[,] data, bool originIsUdf)
        {
            TableType = tableType;
            // The "N" format gives 32 hex digits with no hyphens, and hyphens are not allowed in
            // workbook names.
            TableId = Guid.NewGuid().ToString("N");
            OriginIsUdf = originIsUdf;

            SeoToolsSheetId = new SeoToolsSheetId { Id = ((Worksheet)udfRange.Parent).GetOrAddSeoToolsSheetId() };

            // The false argument adds both names as hidden.
            UdfName = udfRange.Parent.Parent.Names.Add(UdfNameString, udfRange, false);
            TableName = tableRange.Parent.Parent.Names.Add(TableNameString, tableRange, false);

            TableStartAddressA1 = GetRangeStartAddress(tableRange);
            PopulateTableRange(tableRange, udfRange, data);
        }

        private void PopulateTableRange(Range tableRange, Range udfRange, Object[,] data)
        {
            // For formula-origin tables the formula cell itself is never written. One array goes
            // into the cells below it and the other into the cells to its right, and each is
            // skipped when null.
            if (OriginIsUdf)
            {
                Object[,] allButFirst = ArrayUtils.FirstColumnExceptFirstElement(data);
                if (allButFirst != null)
                {
                    SeoToolsUtils.InsertValues(udfRange.Offset[1, 0], allButFirst, 0);
                }
                Object[,] firstColumn = ArrayUtils.AllColumnsExceptTheFirst(data);
                if (firstColumn != null)
                {
                    SeoToolsUtils.InsertValues(udfRange.Offset[0, 1], firstColumn, 0);
                }
            }
            else
            {
                // Other tables get the whole array in one assignment to tableRange.
                tableRange.Value = data;
            }
        }

        internal Table(Workbook workbook, TableXml tableXml)
        {
            // TableType falls back to the enum default when the settings lack it. OriginIsUdf is
            // never set here, so restored tables take the non-formula branch when cleared.
            TableType = tableXml.TableType.GetValueOrDefault();
            TableId = tableXml.TableId;
            SeoToolsSheetId = new SeoToolsSheetId { Id = tableXml.SeoToolsSheetId };

            TableStartAddressA1 = tableXml.TableStartAddressA1;

            try
            {
                // Names.Item throws COMException for a name that no longer exists, and that is how
                // a removed name is detected.
                UdfName = workbook.Names.Item(UdfNameString);
            }
            catch (COMException)
            {
                MarkedForDeletion = true;
            }

            try
            {
                TableName = workbook.Names.Item(TableNameString);
            }
            catch (COMException)
            {
                MarkedForDeletion = true;
            }

            if (MarkedForDeletion)
            {
                // If either name is missing the table is deleted at once, and MarkedForDeletion
                // stays set for the caller.
                DeleteTable();
            }
        }

        internal void UpdateTable(Range tableRange, Range udfRange, Object[,] data)
        {
            // Adding a name under existing text redefines it to the new range, so the id and the
            // name pair survive a resize.
            TableName = tableRange.Parent.Parent.Names.Add(TableNameString, tableRange, ShowExcelNames);
            TableStartAddressA1 = GetRangeStartAddress(tableRange);
            PopulateTableRange(tableRange, udfRange, data);
        }

        private string GetRangeStartAddress(Range range)
        {
            // Only the top-left cell matters: for C5:F20 this gives the address of C5.
            return ((Range)range.Cells[1, 1]).Address[XlReferenceStyle.xlA1, Type.Missing, XlReferenceStyle.xlA1];
        }

        internal void DeleteTable()
        {
            // Dump tables keep their values and only lose their names. DumpTo tables also have
            // their cells cleared, and other types do nothing.
            switch (TableType)
            {
                case TableTypeEnum.Dump:
                    RemoveOnlyNamedRangeForTable();
                    break;
                case TableTypeEnum.DumpTo:
                    RemoveNamedRangeAndClearRangeForTable();
                    break;
            }
        }

        private void RemoveOnlyNamedRangeForTable()
        {
            // Events stay off while the names are deleted, so these changes raise no Excel events.
            SeoToolsFunctions.ExcelApplication.EnableEvents = false;

            try
            {
                UdfName?.Delete();
            }
            catch (COMException)
            {
            } // Already deleted;

            try
            {
                TableName?.Delete();
            }
            catch (COMException)
            {
            } // Already deleted;
            SeoToolsFunctions.ExcelApplication.EnableEvents = true;
        }

        private void RemoveNamedRangeAndClearRangeForTable()
        {
            SeoToolsFunctions.ExcelApplication.EnableEvents = false;

            try
            {
                UdfName?.Delete();
            }
            catch (COMException)
            {
            } // Already deleted;

            try
            {
                // The top-left cell, which holds the formula, is kept. For a 3-row by 4-column
                // range at B2:E4, the first clear covers B3:B4 and the second C2:E4, so B2 is
                // untouched.
                if (OriginIsUdf)
                {
                    int? firstSpillRowCount = TableName?.RefersToRange?.Rows.Count;
                    int? firstSpillColumnCount = TableName?.RefersToRange?.Columns.Count;
                    Range cellRange = TableName?.RefersToRange?.Cells;
                    if (cellRange != null)
                    {
                        Range firstSpillTopLeftCellRange = (Range)cellRange[1, 1];
                        Range firstSpillLastCellRange = (Range)cellRange[firstSpillRowCount, firstSpillColumnCount];

                        if (firstSpillRowCount > 1)
                        {
                            TableName?.Parent?.Parent.Range[firstSpillTopLeftCellRange.Offset[1, 0], firstSpillTopLeftCellRange.Offset[firstSpillRowCount - 1, 0]]
                                .Clear();
                        }
                        if (firstSpillColumnCount > 1)
                        {
                            TableName?.Parent?.Parent.Range[firstSpillTopLeftCellRange.Offset[0, 1], firstSpillLastCellRange]
                                .Clear();
                        }
                    }
                }
                else
                {
                    TableName?.RefersToRange?.Clear();
                }
            }
            catch (COMException)
            {
            } // Already deleted... somehow

            try
            {
                TableName?.Delete();
            }
            catch (COMException)
            {
            } // Already deleted;

            SeoToolsFunctions.ExcelApplication.EnableEvents = true;
        }

        /// <summary>
        /// The id, the sheet id, the start address and TableType are saved.
        /// </summary>
        internal TableXml GetTableXml()
        {
            return new TableXml()
            {
                TableId = TableId,
                SeoToolsSheetId = SeoToolsSheetId.Id,
                TableStartAddressA1 = TableStartAddressA1,
                TableType = TableType
            };
        }

        internal void CheckIfMoved()
        {
            Range udfNameRange = null;
            Range tableNameRange = null;
            try
            {
                udfNameRange = UdfName.RefersToRange;
                // If the cell no longer starts with "=", the description of TableType and "(", the
                // formula was replaced, so the table is dropped.
                if (!((string)udfNameRange.Formula).StartsWith("=" + TableType.EnumDescription() + "("))
                {
                    MarkedForDeletion = true;
                    udfNameRange = null;
                    return;
                }

                tableNameRange = TableName.RefersToRange;
            }
            catch (COMException)
            {
                // A COMException here means one of the names no longer resolves to a range.
                MarkedForDeletion = true;
                udfNameRange = null;
                tableNameRange = null;
                return;
            }

            string rangeStartAddress = GetRangeStartAddress(tableNameRange);
            if (rangeStartAddress != TableStartAddressA1)
            {
                dynamic oldFormula = udfNameRange.Formula;

                // IgnorePatternWhitespace drops the line breaks and indentation inside the
                // pattern. The old address matches with or without dollar signs, but only inside a
                // quoted argument that comes after a comma and before another comma. For example,
                // a move from $B$2 to $D$5 turns =F(a, "$B$2", b) into =F(a, "$D$5", b).
                Regex fourthArgumentRegex = new Regex($@"^(.*?,\s*?"".*?)
                            ({Regex.Escape(TableStartAddressA1)}|{TableStartAddressA1.Replace("$", "")})
                        (.*?""\s*?,.*?)$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                dynamic replacedFormula = fourthArgumentRegex.Replace(oldFormula, "$1" + rangeStartAddress + "$3");

                // These are set before the write below, so the rebuild that the write triggers
                // finds the new formula, the new address and the serialization flag already
                // recorded.
                SkipRebuildForFormula = (string)replacedFormula;
                TableStartAddressA1 = rangeStartAddress;
                MarkedForSerialization = true;

                // If the regex matched nothing, the formula is unchanged, so no write and no
                // rebuild happen.
                if (udfNameRange.Formula != replacedFormula)
                {
                    udfNameRange.Formula = replacedFormula; // This is the event the listens for when the range is moved; this event causes a rebuild
                }

                udfNameRange = null;
                tableNameRange = null;
            }
        }
    }
}
