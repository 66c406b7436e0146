using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Interop.Excel;
using SeoTools.UI;
using Xunit;

namespace SeoTools.Tests
{
    [Collection("AddIn")]
    public class RibbonTests
    {
        static readonly string[] CallbackAttributes = { "onLoad", "onAction", "getContent", "getImage", "getLabel", "getVisible", "getEnabled", "onShow", "onHide" };

        [Fact]
        public void TheRibbonXmlReachesEveryCallbackAndNamesNoOther()
        {
            AddInHost.Calculate("SeoToolsSetConfig", "@DebugMode", "true");
            try
            {
                var ui = XElement.Parse(new Ribbon().GetCustomUI("Microsoft.Excel.Workbook"));
                var named = ui.DescendantsAndSelf().SelectMany(e => e.Attributes()).Where(a => CallbackAttributes.Contains(a.Name.LocalName)).Select(a => a.Value).Distinct().ToList();
                var callbacks = typeof(Ribbon).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m => m.GetParameters().Length == 1 && new[] { typeof(IRibbonControl), typeof(IRibbonUI), typeof(object) }.Contains(m.GetParameters()[0].ParameterType))
                    .Select(m => m.Name).Distinct().ToList();

                // OpenConnector is the action of the buttons that the dynamic menus build for each connector.
                Assert.Empty(callbacks.Except(named).Except(new[] { "OpenConnector" }));
                Assert.Empty(named.Except(callbacks));
            }
            finally
            {
                AddInHost.Calculate("SeoToolsSetConfig", "@DebugMode", "false");
            }
        }

        [Fact]
        public void OutsideDebugModeTheDebugMenuIsRemoved()
        {
            var ui = XElement.Parse(new Ribbon().GetCustomUI("Microsoft.Excel.Workbook"));
            Assert.DoesNotContain(ui.Descendants(), e => (string)e.Attribute("id") == "DebugMenu");
            Assert.Contains(ui.Descendants(), e => (string)e.Attribute("onAction") == "StopButton_Click");
        }

        [Fact]
        public void TheStopButtonCancelsTheRunningFunctions()
        {
            var running = SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.Token;

            AddInHost.Press("StopButton_Click");

            Assert.True(running.IsCancellationRequested);
            Assert.False(SeoToolsFunctions.ApplicationLevelUdfCancellationTokenSource.IsCancellationRequested);
        }

        [Fact]
        public void AFunctionButtonPutsTheFunctionIntoTheActiveCell()
        {
            var application = (Application)ExcelDnaUtil.Application;

            AddInHost.Press("FunctionsClick", "HtmlTitle");

            Assert.Equal("=HtmlTitle()", (string)application.ActiveCell.Formula);
        }
    }
}
