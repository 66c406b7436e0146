using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;
using SeoTools.Tools;
using SeoToolsUI.ViewModels;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The ribbon's tools on the stand-in workbook. Their windows are WPF, which Mono lacks: each test
    /// runs the code behind the window's choice.
    /// </summary>
    [Collection("AddIn")]
    public class ToolsTests
    {
        static Microsoft.Office.Interop.Excel.Application App => (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;

        /// <summary>What the stand-in workbook stores for the cell (its value, formula, note).</summary>
        static object Stored(string address)
        {
            var cell = App.Range[address];
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            var sheet = cell.GetType().GetField("Sheet", flags).GetValue(cell);
            return sheet.GetType().GetMethod("Peek", flags).Invoke(sheet, new object[] { cell.Row, cell.Column });
        }

        /// <summary>
        /// The stand-in workbook has no formula engine: this enters the formula and gives the cell the
        /// value Excel's calculation would have left in it.
        /// </summary>
        static void Calculated(string address, object value)
        {
            App.Range[address].Formula = "=Probe(\"" + address + "\")";
            var data = Stored(address);
            data.GetType().GetField("Value").SetValue(data, value);
        }

        static object[] Values(params string[] addresses) => addresses.Select(a => (object)App.Range[a].Value).ToArray();

        // The string builder renders the template once per data row; its window's Render button calls
        // Render. ShowDialog, which reads the selection's headers and rows into the tool, names the WPF
        // window, so Mono cannot compile it: the test gives the tool the selection's rows as it would.
        [Fact]
        public void StringBuilderRendersEachRowOfTheSelectionThroughTheTemplate()
        {
            App.Workbooks.Add();
            App.Range["A1:B3"].Value = new object[,] { { "PageName", "Url" }, { "Home", "/" }, { "About", "/about" } };
            var rows = (object[,])App.Range["A2:B3"].Value;
            var tool = new StringBuilderTool();
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(StringBuilderTool).GetField("_headers", flags).SetValue(tool, new[] { "PageName", "Url" });
            typeof(StringBuilderTool).GetField("_rows", flags).SetValue(tool, new List<object[]> { new[] { rows[1, 1], rows[1, 2] }, new[] { rows[2, 1], rows[2, 2] } });
            var model = (UIStringBilderModel)typeof(StringBuilderTool).GetField("_model", flags).GetValue(tool);

            model.Template = "@Model._RowIndex @Model.PageName=@Model.Url";
            tool.Render(null);
            Assert.Equal("0 Home=/\n1 About=/about\n", model.Output.Replace("\r\n", "\n"));

            model.Template = " ";   // a blank template leaves the output as it is
            tool.Render(null);
            Assert.StartsWith("0 Home", model.Output);
        }

        // Convert formulas to values on the selection: the formulas in it give way to their values and
        // keep their number formats, the dumps' notes go, and the cells outside keep their formulas.
        [Fact]
        public void ConvertToValuesInSelectionReplacesOnlyTheSelectedFormulas()
        {
            App.Workbooks.Add();
            Calculated("A1", 5.0);
            App.Range["A1"].NumberFormat = "0.00";
            App.Range["A1"].AddComment("dump");
            Calculated("A2", "text");
            Calculated("B1", 7.0);
            App.Range["A1:A2"].Select();

            SeoToolsFunctions.ConvertToValuesInSelection();

            Assert.Equal(new object[] { 5.0, "text", 7.0 }, Values("A1", "A2", "B1"));
            Assert.Equal(false, App.Range["A1:A2"].HasFormula);
            Assert.Equal("0.00", App.Range["A1"].NumberFormat);
            Assert.Equal("=Probe(\"B1\")", App.Range["B1"].Formula);
            var note = Stored("A1");
            Assert.Null(note.GetType().GetField("Comment").GetValue(note));
        }

        // The sheet choice converts every formula of the active sheet, wherever the selection is.
        [Fact]
        public void ConvertToValuesInSheetReplacesEveryFormulaOfTheSheet()
        {
            App.Workbooks.Add();
            Calculated("B2", 1.0);
            Calculated("D9", "x");
            App.Range["C3"].Value = 3.0;
            App.Range["A1"].Select();

            SeoToolsFunctions.ConvertToValuesInSheet();

            Assert.Equal(new object[] { 1.0, "x", 3.0 }, Values("B2", "D9", "C3"));
            Assert.Equal(false, App.Range["A1:D9"].HasFormula);
        }

        // Recalculate re-enters the chosen formulas of the selection: all, those showing an error, or
        // those showing nothing. A re-entered formula loses its old value (the stand-in has no engine).
        [Theory]
        [InlineData(SeoToolsFunctions.RecalculationType.All, new[] { "A1", "A2", "A3" })]
        [InlineData(SeoToolsFunctions.RecalculationType.Errors, new[] { "A2" })]
        [InlineData(SeoToolsFunctions.RecalculationType.Blanks, new[] { "A3" })]
        public void RecalculateReEntersTheChosenFormulasOfTheSelection(SeoToolsFunctions.RecalculationType type, string[] reEntered)
        {
            App.Workbooks.Add();
            var before = new object[] { 5.0, -2146826273, "", 7.0, 9.0 };   // -2146826273: #VALUE!
            var cells = new[] { "A1", "A2", "A3", "A4", "B1" };
            Calculated("A1", before[0]);
            Calculated("A2", before[1]);
            Calculated("A3", before[2]);
            App.Range["A4"].Value = before[3];
            Calculated("B1", before[4]);
            App.Range["A1:A4"].Select();

            SeoToolsFunctions.Recalculate(type);

            Assert.Equal(cells.Select((c, i) => reEntered.Contains(c) ? null : before[i]).ToArray(), Values(cells));
            Assert.Equal("=Probe(\"A2\")", App.Range["A2"].Formula);
        }
    }
}
