using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Parameters;
using SeoTools.UI.TaskPaneWizard.Parameters.Button;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using SeoTools.UI.TaskPaneWizard.Wizards;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using Xunit;

namespace SeoTools.Tests
{
    /// <summary>
    /// The ribbon's built-in task-pane wizards, behind the pane's licence check (the controller's
    /// Insert calls the wizard's Insert once the check passed), on the stand-in workbook.
    /// </summary>
    [Collection("AddIn")]
    public class WizardTests
    {
        static Application App => (Application)ExcelDnaUtil.Application;

        static TaskPaneWizard Start(Type type, params object[] values)
        {
            var wizard = (TaskPaneWizard)Activator.CreateInstance(type);
            wizard.Init();
            for (int i = 0; i < values.Length; i++)
                wizard.CurrentView.Parameters[i].SetValues(new[] { values[i] });
            App.Workbooks.Add();
            App.Range["B2"].Select();
            return wizard;
        }

        // Each wizard writes its function's formula into the active cell and reads that cell's
        // formula back into its parameters, switching to formula mode.
        [Theory]
        [InlineData(typeof(XPathOnUrlWizard), new object[] { "u", "//a", "href", null, "html" }, "=Dump(XPathOnUrl(\"u\",\"//a\",\"href\",,\"html\"))")]
        [InlineData(typeof(CsQueryOnUrlWizard), new object[] { "u", "a", null, null, "html" }, "=Dump(CsQueryOnUrl(\"u\",\"a\",,,\"html\"))")]
        [InlineData(typeof(JsonPathOnUrlWizard), new object[] { "u", "$.v" }, "=Dump(JsonPathOnUrl(\"u\",\"$.v\"))")]
        [InlineData(typeof(RegexpFindOnUrlWizard), new object[] { "u", "(\\d+)", 1, null, true }, "=Dump(RegexpFindOnUrl(\"u\",\"(\\d+)\",1,,TRUE))")]
        [InlineData(typeof(GetTextOnUrlWizard), new object[] { "u" }, "=GetTextOnUrl(\"u\")")]
        public void TheWizardInsertsItsFormulaAndReadsItBackFromTheActiveCell(Type type, object[] values, string formula)
        {
            var wizard = Start(type, values);
            var parameters = wizard.CurrentView.GetValues();
            wizard.ValuesMode = false;
            wizard.Insert();
            Assert.Equal(formula, App.Range["B2"].Formula);

            wizard.Reset();
            wizard.ReadFromCurrentCellFormula();
            Assert.Equal(parameters, wizard.CurrentView.GetValues());
            Assert.True(wizard.FormulaMode);
        }

        // In values mode the wizard fetches the page served on 127.0.0.1 and writes its cells below the
        // active cell, page by page. InsertValues runs that loop in the WPF progress window, which Mono
        // cannot load: the test runs the loop as the window's Loaded handler does, with the cell and
        // values InsertValues gives it (no cursor: these wizards fetch one page).
        [Fact]
        public void TheWizardInsertsTheValuesOfThePageBelowTheActiveCell()
        {
            using (var server = new LocalServer().Page("page", "<html><body><a href='/x'>X</a><a href='/y'>Y</a></body></html>"))
            {
                var wizard = Start(typeof(XPathOnUrlWizard), server.Url("page"), "//a", "href");
                var loop = typeof(TaskPaneWizard).GetNestedTypes(BindingFlags.NonPublic).Single(t => t.GetField("xlCurrentCell") != null);
                var state = Activator.CreateInstance(loop);
                loop.GetField("<>4__this").SetValue(state, wizard);
                loop.GetField("xlCurrentCell").SetValue(state, App.ActiveCell);
                loop.GetField("values").SetValue(state, wizard.CurrentView.GetValues());
                var run = loop.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance).Single(m => m.Name.Contains("InsertValues"));
                var task = Task.Run(() => (Task)run.Invoke(state, new object[] { CancellationToken.None, new Progress<ProgressWithStats<ProgressModel>>() }));
                while (!task.Wait(10))
                    ExcelAsyncUtil.RunQueuedMacros();   // Excel's main thread, which writes each page
                Assert.Equal(new object[] { "/x", "/y", null }, new[] { App.Range["B2"].Value, App.Range["B3"].Value, App.Range["B4"].Value });
                Assert.Equal("@", App.Range["B2"].NumberFormat);
            }
        }

        // The field list keeps the fields ticked in the pane when the pane fills its model again,
        // as it does on a change of view.
        [Fact]
        public void TheFieldListKeepsItsTickedFieldsWhenThePaneRefreshes()
        {
            var items = new[] { "a", "b" }.Select(id => new FieldsListParameterItem { Identifier = id, Title = id }).ToArray();
            var parameter = new FieldsListBoxParameter { Items = items, Value = new[] { items[0] } };
            IParameterController controller = new FieldsListBoxParameterController(parameter);
            ((UIFieldsListBoxParameterModel)controller.Model).Items[1].IsSelected = true;
            controller.SyncModel();
            Assert.Equal("a,b", parameter.GetValues()[0]);
        }

        // A named configuration keeps the HTTP settings the button holds and the chosen mode.
        [Fact]
        public void TheWizardSavesAndLoadsItsHttpSettingsAndMode()
        {
            var wizard = Start(typeof(CsQueryOnUrlWizard), "u", "a", null, null, "html");
            var storage = new TaskPaneWizardConfigurationStorage();
            ((ButtonParameter)wizard.CurrentView.Parameters[3]).Value = new HttpSettings { Cache = false };
            storage.Save(wizard, wizard.CurrentView, "kept");

            storage.Load(wizard, wizard.CurrentView, storage.GetConfigurations(wizard, wizard.CurrentView).ToList().IndexOf("kept"));
            var values = wizard.CurrentView.GetValues();
            Assert.Equal("html", values[4]);
            Assert.False(((HttpSettings)values[3]).Cache);
        }
    }
}
