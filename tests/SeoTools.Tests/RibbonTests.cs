using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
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

        class Control : IRibbonControl
        {
            public string Id => Tag;
            public string Tag { get; set; }
        }

        // Every image of the ribbon XML is a bitmap; the Manage button draws the loading overlay, the plain icon and a count badge.
        [Fact]
        public async Task EveryRibbonImageIsABitmapAndTheManageButtonDrawsItsBadge()
        {
            var ribbon = new Ribbon();
            var ui = XElement.Parse(ribbon.GetCustomUI("Microsoft.Excel.Workbook"));
            foreach (var tag in ui.Descendants().Where(e => (string)e.Attribute("getImage") == "GetImage").Select(e => (string)e.Attribute("tag")))
                Assert.NotNull(ribbon.GetImage(new Control { Tag = tag }));
            var manage = new Control { Tag = (string)ui.Descendants().Single(e => (string)e.Attribute("getImage") == "GetManageImage").Attribute("tag") };
            foreach (var suffix in new[] { "loading", "0", "3" })
            {
                var update = Ribbon.UpdateCountImgSuffixOnMainThread(suffix);
                ExcelAsyncUtil.RunQueuedMacros();
                await update;
                Assert.NotNull(ribbon.GetManageImage(manage));
            }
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
