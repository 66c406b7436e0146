/*
 * Keeps the list of formula-driven tables for one workbook and persists it as a custom XML part
 * inside the workbook. CheckAndAddTable is the entry point when a formula wants to write a table:
 * it checks for overlap and non-empty cells, deletes the formula's previous table, then calls
 * AddOrUpdateTable, which writes the list back through SerializeModelData. The constructor reloads
 * the list through DeSerializeModelData, and CheckTablesForChanges drops tables that were marked
 * for deletion. Every change to the list takes the shared static lock. Serialization restores the
 * workbook's saved state when the stored XML has not really changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using DataTable = System.Data.DataTable;

namespace SeoTools
{
    /// <summary>
    /// Each instance is bound to one workbook, and the table list is reached under a lock that all
    /// instances share.
    /// </summary>
    internal class WorkbookModel
    {
        /// <summary>
        /// This lock is static, so it serializes list and XML-part access across every open
        /// workbook's model, not just this one.
        /// </summary>
        private static readonly object LockObject = new object();

        private List<Table> _tables = new List<Table>();

        /// <summary>
        /// Used both as the XmlSerializer default namespace and as the key for selecting this
        /// model's custom XML part, so the two must stay the same.
        /// </summary>
        private const string ExcelNameSpace = "SeoToolsWorkbookModel";

        /// <summary>
        /// Matches a TableId element holding exactly 32 letters or digits; it is used to strip ids
        /// before two serialized models are compared.
        /// </summary>
        private static readonly Regex SerializationXmlRegex = new Regex($"<(TableId)>[a-zA-Z0-9]{{{32}}}</(TableId)>", RegexOptions.Compiled);

        /// <summary>
        /// Captures the column letters and row digits of the last cell in an address, allowing a
        /// sheet prefix and $ signs; for example, "Sheet1!$C$10" gives "C" and "10", and "A1:B2"
        /// gives "B" and "2".
        /// </summary>
        private static readonly Regex AddressCoordRegex = new Regex(@"[^!$]*\!?\$?([A-Z]+)\$?(\d+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        internal Workbook WorkBook { get; }

        internal List<Table> GetTables()
        {
            lock (LockObject)
            {
                return _tables;
            }
        }

        internal void SetTables(List<Table> tables)
        {
            lock (LockObject)
            {
                _tables = tables;
            }
        }

        internal object CheckAndAddTable(TableTypeEnum tableType, Range tableRange, Range udfRange, object[,] data, string destinationAddress, bool originIsUdf, bool noOverWrite = false)
        {
            try
            {
                // Events stay off while cells are written so that worksheet event handlers don't
                // react to the add-in's own changes; the finally block always turns them back on.
                SeoToolsFunctions.ExcelApplication.EnableEvents = false;

                if (!originIsUdf)
                {
                    // Intersect is only evaluated when both ranges are on the same sheet; it
                    // returns null when they don't overlap.
                    if (udfRange.Parent == tableRange.Parent && SeoToolsFunctions.ExcelApplication.Intersect(udfRange, tableRange) != null)
                    {
                        return "Destination range overlaps source UDF cell";
                    }
                }

                try
                {
                    var udfName = (Name)udfRange.Name;
                    // A table whose SkipRebuildForFormula equals the cell's current formula is
                    // rebuilt only once; clearing the flag means the next recalculation with the
                    // same formula rebuilds it normally.
                    var table = _tables.SingleOrDefault(t => t.UdfName == udfName && t.SkipRebuildForFormula == udfRange.Formula);
                    if (table != null)
                    {
                        table.SkipRebuildForFormula = null;
                        return GenerateDisplayValue(udfRange, data, destinationAddress, originIsUdf);
                    }
                    udfName = null;
                }
                catch (COMException)
                {
                }

                var ws = (Worksheet)udfRange.Parent;
                // Clears an active filter so that the old table's removal and the new write cover
                // rows the filter had hidden.
                if (ws.FilterMode) ws.ShowAllData();

                // The formula's previous table is deleted before the emptiness checks below, so
                // its own old output doesn't count as occupied cells.
                RemoveExistingTable(udfRange);

                if (noOverWrite)
                {
                    // When the table starts at the formula cell, that cell holds the formula and
                    // is excluded; for a 3x2 table at A1 the checks cover A2:A3 and B1:B3.
                    if (originIsUdf)
                    {
                        var tableRows = tableRange.Rows.Count;
                        var tableCols = tableRange.Columns.Count;
                        var cells = tableRange.Cells;
                        if (cells != null)
                        {
                            var tableTopLeft = (Range)cells[1, 1];
                            var tableBottomRight = (Range)cells[tableRows, tableCols];
                            if (tableRows > 1)
                            {
                                if (SeoToolsFunctions.ExcelApplication.WorksheetFunction.CountA(tableRange.Parent.Range[tableTopLeft.Offset[1, 0], tableTopLeft.Offset[tableRows - 1, 0]]) > 0)
                                {
                                    return "Not all cells in destination range are empty";
                                }
                            }
                            if (tableCols > 1)
                            {
                                if (SeoToolsFunctions.ExcelApplication.WorksheetFunction.CountA(tableRange.Parent.Range[tableTopLeft.Offset[0, 1], tableBottomRight]) > 0)
                                {
                                    return "Not all cells in destination range are empty";
                                }
                            }
                        }
                    }
                    else
                    {
                        if (SeoToolsFunctions.ExcelApplication.WorksheetFunction.CountA(tableRange) > 0)
                        {
                            return "Not all cells in destination range are empty";
                        }
                    }
                }

                // The existing-table removal is passed as false because it already happened above.
                AddOrUpdateTable(tableType, tableRange, udfRange, data, false, originIsUdf);

                return GenerateDisplayValue(udfRange, data, destinationAddress, originIsUdf);
            }
            finally
            {
                SeoToolsFunctions.ExcelApplication.EnableEvents = true;
            }
        }

        private object GenerateDisplayValue(Range udfRange, object[,] data, string destinationAddress, bool originIsUdf)
        {
            if (originIsUdf)
            {
                // When the table starts at the formula cell, that cell shows the table's top-left
                // value.
                return data[0, 0];
            }
            var r = data.GetLength(0);
            var c = data.GetLength(1);
            var f = "DumpTo";
            var m = AddressCoordRegex.Match(destinationAddress);
            var cCol = m.Groups[1].Value;
            var cRow = m.Groups[2].Value;
            // For example, with formula =DumpTo(A1:C5,Sheet2!$B$3) and destination Sheet2!$B$3,
            // the remaining text is "A1:C5,Sheet2!$B$3)". The right-to-left pattern finds the
            // comma before the destination and cuts there, leaving "A1:C5". A 5x3 result then
            // shows "[DumpTo|Sheet2!$B$3|5R x 3C|A1:C5]". If nothing matches, Index is 0 and the
            // argument text becomes empty.
            string b = udfRange.Formula.ToString().Replace("=" + f + "(", "");
            var patt = new Regex("," + @"[^,]*?\!?\$?" + cCol + @"\$?" + cRow + ".*", RegexOptions.RightToLeft | RegexOptions.IgnoreCase);
            b = b.Substring(0, patt.Match(b).Index).TrimEnd();

            return $@"[{f}|{destinationAddress}|{r}R x {c}C|{b}]";
        }

        internal void RemoveExistingTable(Range udfRange)
        {
            lock (LockObject)
            {
                try
                {
                    // Reading Name throws a COMException when it can't be read; that case is
                    // caught, and the model is still serialized afterwards.
                    var udfName = (Name)udfRange.Name;
                    var tables = _tables.Where(t => t.UdfName == udfName).ToList();
                    if (tables.Any()) tables.ForEach(t => t.DeleteTable());
                    // Except rebuilds the list without the deleted tables instead of editing it in
                    // place.
                    _tables = _tables.Except(tables).ToList();
                    tables = null;
                    udfName = null;
                }
                catch (COMException)
                {
                }
                SerializeModelData();
            }
        }

        internal void AddOrUpdateTable(TableTypeEnum tableType, Range tableRange, Range udfRange, object[,] data, bool removeExistingTable, bool originIsUdf)
        {
            lock (LockObject)
            {
                // The lock is reentrant, so RemoveExistingTable can take it again on the same
                // thread.
                if (removeExistingTable) RemoveExistingTable(udfRange);
                try
                {
                    var udfName = (Name)udfRange.Name;
                    var table = _tables.SingleOrDefault(t => t.UdfName == udfName);

                    if (table != null)
                    {
                        table.UpdateTable(tableRange, udfRange, data);
                    }
                    else
                    {
                        _tables.Add(new Table(tableType, tableRange, udfRange, data, originIsUdf));
                    }
                }
                catch (COMException)
                {
                    // When the formula cell's name can't be read, no existing table can be
                    // matched, so a new one is added.
                    _tables.Add(new Table(tableType, tableRange, udfRange, data, originIsUdf));
                }
                SerializeModelData();
            }
        }

        internal void CheckTablesForChanges(Worksheet worksheet)
        {
            lock (LockObject)
            {
                // CheckIfMoved may set MarkedForDeletion or MarkedForSerialization. Those flags
                // decide what happens next.
                _tables.ForEach(t => t.CheckIfMoved());

                var tables = _tables.Where(t => t.MarkedForDeletion).ToList();
                if (tables.Any()) tables.ForEach(t => t.DeleteTable());
                _tables = _tables.Except(tables).ToList();

                // The XML part is only rewritten when a table changed or was removed, so an idle
                // check leaves the workbook untouched.
                if (_tables.Any(t => t.MarkedForSerialization) || tables.Any())
                    SerializeModelData();
            }
        }

        internal WorkbookModel(Workbook workbook)
        {
            WorkBook = workbook;
            // Tables stored in the file are loaded as soon as the model is created.
            DeSerializeModelData();
        }

        internal void SerializeModelData()
        {
            lock (LockObject)
            {
                // The saved state is captured before the part is replaced, because replacing the
                // part counts as a change.
                var saved = WorkBook.Saved;
                string before = null;
                try
                {
                    // Office collections are 1-based, so [1] is the first matching part. If none
                    // exists, the COMException is ignored and before stays null.
                    var custXmlParts = WorkBook.CustomXMLParts.SelectByNamespace(ExcelNameSpace)[1];
                    before = custXmlParts.XML;
                    custXmlParts.Delete();
                }
                catch (COMException)
                {
                }

                var xmlSer = new XmlSerializer(typeof(WorkbookModelXml), ExcelNameSpace);

                try
                {
                    using (var stream = new MemoryStream())
                    {
                        xmlSer.Serialize(stream, new WorkbookModelXml { TableXmls = GetTables().Select(t => t.GetTableXml()).ToList() });
                        // Flags are cleared once the current state is written, so
                        // CheckTablesForChanges doesn't trigger another write for the same change.
                        GetTables().ForEach(t => t.MarkedForSerialization = false);
                        stream.Seek(0, SeekOrigin.Begin);
                        using (var reader = new StreamReader(stream))
                        {
                            WorkBook.CustomXMLParts.Add(reader.ReadToEnd());

                            var numParts = WorkBook.CustomXMLParts.SelectByNamespace(ExcelNameSpace).Count;

                            if (numParts > 1)
                            {
                                ErrorManager.Instance.HandleError("WorkbookModel", null, "Workbook corrupted - you have multiple SeoTools models stored in the workbook.  Deleting all and storing current model only.  Please check your report is correct after closing and re-opening", true, new { WorkBook.Name });

                                // Parts are deleted from the last index down, so the remaining
                                // indices stay valid while the collection shrinks. A single fresh
                                // copy is then added.
                                for (var i = numParts; i > 0; i--)
                                {
                                    WorkBook.CustomXMLParts.SelectByNamespace(ExcelNameSpace)[i].Delete();
                                }
                                stream.Seek(0, SeekOrigin.Begin);
                                WorkBook.CustomXMLParts.Add(reader.ReadToEnd());
                            }

                            // The comparison only matters when the workbook was saved before.
                            // Otherwise it stays dirty anyway.
                            if (saved)
                            {
                                stream.Seek(0, SeekOrigin.Begin);
                                var after = reader.ReadToEnd();
                                // Namespace declarations and TableId elements are removed from
                                // both texts, and the line break after the XML declaration is
                                // dropped from the new text to match the stored form. This way,
                                // differences in those parts alone don't mark the workbook as
                                // changed.
                                var a = before == null ? null : SerializationXmlRegex.Replace(before.Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "").Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", ""), "");
                                var b = SerializationXmlRegex.Replace(after.Replace("<?xml version=\"1.0\"?>\r\n", "<?xml version=\"1.0\"?>").Replace("xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "").Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", ""), "");

                                // If nothing else differs, the workbook is set back to saved,
                                // undoing the dirty flag caused by replacing the part.
                                if ((string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b)) || a == b)
                                {
                                    WorkBook.Saved = true;
                                }
                            }
                        }
                    }
                }
                catch (COMException ex)
                {
                    ErrorManager.Instance.HandleError("WorkbookModel", null, "Failed to access CustomXMLParts in SerializeModelData: " + ex.Message, true, new { WorkBook.Name });
                }
            }
        }

        private void DeSerializeModelData()
        {
            lock (LockObject)
            {
                try
                {
                    var custXmlParts = WorkBook.CustomXMLParts;
                    CustomXMLPart custXmlPart = null;
                    var numParts = custXmlParts.SelectByNamespace(ExcelNameSpace).Count;
                    switch (numParts)
                    {
                        // A workbook without a stored model keeps the empty list it started with.
                        case 0:
                            return;
                        case 1:
                            custXmlPart = custXmlParts.SelectByNamespace(ExcelNameSpace)[1];
                            break;
                        default:
                            ErrorManager.Instance.HandleError("WorkbookModel", null, "Workbook corrupted - you have multiple SeoTools models stored in the workbook.  Loading the latest one - please check your report to see if it is correct.", true, new { WorkBook.Name });
                            // With several parts, the highest index is taken as the latest one.
                            custXmlPart = custXmlParts.SelectByNamespace(ExcelNameSpace)[numParts];
                            break;
                    }

                    var xmlSer = new XmlSerializer(typeof(WorkbookModelXml), ExcelNameSpace);
                    using (var reader = new StringReader(custXmlPart.XML))
                    {
                        var xmlModel = (WorkbookModelXml)xmlSer.Deserialize(reader);
                        // Tables that are already marked for deletion when rebuilt from the XML
                        // are dropped instead of loaded.
                        SetTables(xmlModel.TableXmls.Select(tx => new Table(WorkBook, tx)).Where(t => !t.MarkedForDeletion).ToList());
                    }
                }
                catch (COMException ex)
                {
                    ErrorManager.Instance.HandleError("WorkbookModel", null, "Failed to access CustomXMLParts in DeserializeModelData: " + ex.Message, true, new { WorkBook.Name });
                }
            }
        }
    }
}
