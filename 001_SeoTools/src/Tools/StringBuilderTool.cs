/*
 * Reads the current Excel selection, taking its first row as variable names and the rows below as
 * data, then opens a modal window whose commands call back into this class. Render runs the user's
 * Razor template once per data row against a dictionary of that row's values and joins the results
 * line by line. Templates are kept as named Configuration elements in the shared settings XML and
 * are written to disk as soon as they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SeoTools.Razor;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

// ReSharper disable once CheckNamespace
namespace SeoTools.Tools
// ReSharper restore CheckNamespace
{
    public class StringBuilderTool
    {
        /// <summary>
        /// Used as the key for usage tracking and as the label on error reports.
        /// </summary>
        private const string ToolName = "StringGenerator";

        /// <summary>
        /// One model is shared with the window for the tool's whole life, and its Template, Output
        /// and Headers carry all state between commands.
        /// </summary>
        private readonly UIStringBilderModel _model;
        /// <summary>
        /// Filled only by ShowDialog, so Render depends on ShowDialog having run first.
        /// </summary>
        private string[] _headers;
        private List<object[]> _rows;

        public StringBuilderTool()
        {
            // Each command ignores its argument and works only on _model.
            _model = new UIStringBilderModel
            {
                Load = new DelegateCommand(Load),
                Save = new DelegateCommand(Save),
                Render = new DelegateCommand(Render),
                CopyToClipboard = new DelegateCommand(CopyToClipboard),
            };
        }
        public void ShowDialog()
        {
            try
            {
                Tracking.Tracker.Tool(ToolName);
                var app = SeoToolsFunctions.ExcelApplication;
                var cells = (Microsoft.Office.Interop.Excel.Range)app.Selection;
                var count = cells.Count;
                // Count is rows times columns, so this rejects a single-row selection: 3 columns
                // by 1 row gives 3 >= 3, while 3 by 2 gives 3 < 6 and passes.
                if (cells.Columns.Count >= count)
                {
                    MessageBox.Show("Select at least one column with header(s) and at least one data row.", "String generator");
                    return;
                }
                var headersCells = ((Microsoft.Office.Interop.Excel.Range)cells.Rows[1].Cells).Cast<Microsoft.Office.Interop.Excel.Range>();
                // A blank or numeric header aborts, because each header becomes a dictionary key
                // in Render.
                if (headersCells.Any(cell => !(cell.Value is string)))
                {
                    MessageBox.Show("Select at least one column with header(s) and at least one data row.", "String generator");
                    return;
                }
                var headers = new List<string>();
                foreach (Microsoft.Office.Interop.Excel.Range cell in (Microsoft.Office.Interop.Excel.Range)cells.Rows[1].Cells)
                {
                    headers.Add(StringUtils.FriendlyIdentifier(cell.Value.ToString()));
                }
                _headers = headers.ToArray();
                _rows = new List<object[]>();
                // Excel rows are 1-based, so i + 1 walks rows 2 through Rows.Count and skips the
                // header row.
                for (int i = 1; i < cells.Rows.Count; i++)
                {
                    var row = new List<object>();
                    foreach (Microsoft.Office.Interop.Excel.Range cell in (Microsoft.Office.Interop.Excel.Range)cells.Rows[i + 1].Cells)
                    {
                        row.Add(cell.Value);
                    }
                    // The first fully empty row ends the data, and any rows below it are ignored.
                    if (row.All(ExcelUtils.IsNullOrEmpty)) break;
                    _rows.Add(row.ToArray());
                }
                _model.Headers = _headers;
                WindowFactory.SetupWindow(new UIStringBuilderWindow(_model)).ShowDialog();
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Error(ToolName, null, ex);
            }
        }

        public void Load(object o)
        {
            // Rename and delete act on this snapshot and save the settings at once.
            var configurations = SeoToolsSettings.Instance.StringBilderConfigurations.Elements("Configuration").ToList();
            var loadToolDialogController = new UISelectDialogController("Load configuration",
                configurations.Select(e => e.Attribute("Name")?.Value),
                (index, name) =>
                {
                    var nameAttribute = configurations.ElementAt(index).Attribute("Name");
                    if (nameAttribute == null) return;
                    nameAttribute.Value = name;
                    SeoToolsSettings.Instance.Save();
                },
                index =>
                {
                    configurations.ElementAt(index).Remove();
                    configurations.RemoveAt(index);
                    SeoToolsSettings.Instance.Save();
                });
            var load = loadToolDialogController.Select();
            if (load != null)
            {
                // The element is looked up again in the live settings instead of the snapshot
                // array.
                var element = SeoToolsSettings.Instance.StringBilderConfigurations.Elements("Configuration").ElementAt(load.Value);
                _model.Template = element.ChildValueOrDefault("Template", "");
            }
        }

        public void Save(object o)
        {
            SeoToolsSettings.SaveConfiguration(SeoToolsSettings.Instance.StringBilderConfigurations, GetConfiguration, "");
        }
        /// <summary>
        /// Gives SaveConfiguration the element to store under the chosen name.
        /// </summary>
        private System.Xml.Linq.XElement GetConfiguration(string name)
        {
            return new System.Xml.Linq.XElement("Configuration",
                new System.Xml.Linq.XAttribute("Name", name),
                new System.Xml.Linq.XElement("Template", _model.Template));
        }

        public void CopyToClipboard(object o)
        {
            try
            {
                System.Windows.Clipboard.SetText(_model.Output);
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Error(ToolName, null, ex);
            }
        }

        public void Render(object o)
        {
            try
            {
                // A blank template leaves the previous output in place.
                if (string.IsNullOrWhiteSpace(_model.Template)) return;
                var output = new StringBuilder();
                // Reserved keys begin with an underscore, and _RowIndex is zero-based.
                var viewBag = new Dictionary<string, object>
                {
                    ["_Headers"] = _headers,
                    ["_RowCount"] = _rows.Count,
                };
                var rowIndex = 0;
                foreach (var row in _rows)
                {
                    viewBag["_Row"] = row;
                    viewBag["_RowIndex"] = rowIndex++;
                    for (var colIndex = 0; colIndex < _headers.Length; colIndex++)
                    {
                        // Header keys are overwritten for every row, so each render sees only the
                        // current row's values.
                        viewBag[_headers[colIndex]] = row[colIndex];
                    }
                    var rendered = RazorMethods.Render(_model.Template, new DynamicDictionary(viewBag));
                    // AppendLine ends every row's text with a newline, and zero data rows give
                    // empty output.
                    output.AppendLine(rendered);
                }
                _model.Output = output.ToString();
            }
            catch (Exception ex)
            {
                // On a failure the partial output is thrown away instead of shown.
                _model.Output = "";
                SeoToolsUtils.Error(ToolName, null, ex);
            }
        }
    }
}
