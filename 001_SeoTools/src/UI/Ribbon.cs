/*
 * Builds the add-in's Excel ribbon and answers its callbacks. GetCustomUI loads an embedded ribbon
 * XML template and fills in the customUI schema namespace for the running Excel version. It stores
 * that namespace in _ns, which the dynamic-menu builders then use to turn the suites and
 * connectors held by ConnectorManager into menus, separators and buttons. OnLoad keeps the
 * IRibbonUI so static helpers can invalidate controls from other threads by running on Excel's
 * main thread. The connector-manager badge follows _updatedCountImgSuffix, which starts as
 * "loading" and becomes a count once the wizard connector repository reports one. Button handlers
 * open wizards, settings dialogs and debug tools, and CheckForEditMode guards actions that cannot
 * run while a cell is being edited.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Extensibility;
using ExcelDna.Logging;
using Microsoft.Office.Interop.Excel;
using SeoTools.Connectors;
using SeoTools.Connectors.Wizard;
using SeoTools.Spider;
using SeoTools.Store;
using SeoTools.Tools;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Wizards;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using Application = Microsoft.Office.Interop.Excel.Application;
using SeoToolsUIProperties = SeoTools.Properties;
using SeoToolsUIViewModels = SeoToolsUI.ViewModels;
using SeoToolsUIViews = SeoToolsUI.Views;
using SeoToolsUIWindows = System.Windows;

namespace SeoTools.UI
{
    [GuidAttribute("12034205-39BE-4DF4-82F9-8A91878127EB"), ComVisible(true)]
    [ProgId("seotools.addin.REPLACE_ME_DURING_BUILD_COM_PROG_ID")]
    public class Ribbon : ExcelRibbon
    {
        /// <summary>
        /// Set by GetCustomUI before any dynamic menu is requested, so every generated element uses
        /// the same namespace as the loaded ribbon XML.
        /// </summary>
        private XNamespace _ns;
        /// <summary>
        /// Shared by all instances and read by GetManageImage: "loading" overlays a loading icon,
        /// "0" shows the plain icon, and any other value is drawn as a number badge.
        /// </summary>
        private static string _updatedCountImgSuffix = "loading";
        /// <summary>
        /// Counter behind the "element" ids of generated menus, separators and buttons; it is never
        /// reset, so ids stay unique across repeated dynamic-menu builds in one session.
        /// </summary>
        private int _ribbonIdIndex;
        /// <summary>
        /// Created in InitializeWizardConnectorRepository and null until then;
        /// ConnectorsManager_Click hands it to the connectors dialog, and the badge count comes
        /// from it.
        /// </summary>
        private WizardConnectorRepository _wizardConnectorRepository;

        /// <summary>
        /// Ribbon invalidation runs as a main-thread action and is awaited until done;
        /// ConfigureAwait(false) lets the caller resume on any thread afterwards.
        /// </summary>
        public static async Task InvalidateOnMainThread()
        {
            await SeoToolsUtils.WaitableRunOnMainThread(() => _ribbon.Invalidate()).WaitAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// The new value and the invalidation go in one main-thread action, so GetManageImage,
        /// which Excel calls again after invalidation, already sees the new suffix; only
        /// ConnectorsManagerButton is invalidated, so only its image is re-queried.
        /// </summary>
        public static async Task UpdateCountImgSuffixOnMainThread(string newValue)
        {
            await SeoToolsUtils.WaitableRunOnMainThread(() =>
            {
                _updatedCountImgSuffix = newValue;
                _ribbon.InvalidateControl("ConnectorsManagerButton");
            }).WaitAsync().ConfigureAwait(false);
        }

        #region Lifecycle

        /// <summary>
        /// Excel calls this once the ribbon loads; _ribbon must be stored here before any static
        /// invalidation helper runs, because those helpers dereference it.
        /// </summary>
        public void OnLoad(IRibbonUI ribbon)
        {
            _ribbon = ribbon;
            InitializeWizardConnectorRepository();
        }

        /// <summary>
        /// Declared async void so OnLoad returns at once while the repository loads in the
        /// background. The UpdateInstalled handler is attached before Initialize so every later
        /// suite update recomputes the badge. The count is computed once after Initialize, and the
        /// optional version check runs last.
        /// </summary>
        private async void InitializeWizardConnectorRepository()
        {
            _wizardConnectorRepository = new WizardConnectorRepository();
            _wizardConnectorRepository.UpdateInstalled += async (sender, suiteId) => { await UpdateUpdatedCount(); };
            await _wizardConnectorRepository.Initialize();
            await UpdateUpdatedCount();
            if (SeoToolsSettings.Instance.CheckLatestVersionOnStartup)
                await SeoToolsFunctions.CheckLatestVersion();
        }

        /// <summary>
        /// Turns the repository's count into the badge suffix: 0 becomes "0", which shows the plain
        /// icon, and 3 becomes "3", which GetManageImage draws as a red badge.
        /// </summary>
        private async Task UpdateUpdatedCount()
        {
            int updatedCount = await _wizardConnectorRepository.GetUpdatedCount();
            await UpdateCountImgSuffixOnMainThread(updatedCount.ToString());
        }

        #endregion

        /// <summary>
        /// The cache database is dropped only when the cache was created and exactly one process
        /// named Excel is running, so the cache is left in place while another Excel process
        /// exists.
        /// </summary>
        public override void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            if (SeoToolsCache.Created && Process.GetProcessesByName("Excel").Length == 1)
                SeoToolsCache.Instance.DropCacheDb();
            base.OnDisconnection(RemoveMode, ref custom);
        }

        /// <summary>
        /// Builds the ribbon XML Excel asks for. From version 14.0 (Excel 2010) on, the 2009/07
        /// schema is used and the backstage placeholder becomes an element wired to OnShowBackStage
        /// and OnHideBackStage. Older versions get the 2006/01 schema and the placeholder is
        /// removed. For example, ExcelVersion 16.0 yields the 2009/07 namespace together with the
        /// backstage element.
        /// </summary>
        public override string GetCustomUI(string uiName)
        {
            try
            {
                string s;
                using (StreamReader streamReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SeoTools.SeoTools.UI.Ribbon.xml")))
                {
                    s = streamReader.ReadToEnd();
                }
                bool officeVersion2010OrLater = ExcelDnaUtil.ExcelVersion >= 14.0;
                s = officeVersion2010OrLater ? s.Replace("%NAMESPACE%", "http://schemas.microsoft.com/office/2009/07/customui").Replace("%BACKSTAGE%", "<backstage onShow=\"OnShowBackStage\" onHide=\"OnHideBackStage\" />") : s.Replace("%NAMESPACE%", "http://schemas.microsoft.com/office/2006/01/customui").Replace("%BACKSTAGE%", "");
                XElement ribbonDoc = XElement.Parse(s);
                // _ns must match the namespace just substituted, or the tab lookup below and every
                // later dynamic menu would use element names the document does not contain.
                _ns = officeVersion2010OrLater ? (XNamespace)"http://schemas.microsoft.com/office/2009/07/customui" : (XNamespace)"http://schemas.microsoft.com/office/2006/01/customui";
                // update ribbon
                string caption = "SeoTools";
                // Only versions from 15.0 up to, but not including, 16.0 get the uppercase caption
                // "SEOTOOLS"; every other version keeps "SeoTools".
                if (ExcelDnaUtil.ExcelVersion >= 15.0 && ExcelDnaUtil.ExcelVersion < 16.0) // #264
                    caption = caption.ToUpper();

                // Sets the label of the first tab in the template and throws if the template has
                // no tab.
                ribbonDoc.GetElements("ribbon.tabs.tab", _ns).First().Attribute("label").SetValue(caption);

                // In debug mode the document is returned with the Debug menu still in it.
                if (SeoToolsSettings.Instance.DebugMode)
                    return ribbonDoc.ToString();

                // remove menu Debug if in normal mode
                ribbonDoc.GetElements("ribbon.tabs.tab", _ns).First().Descendants(_ns + "menu").Where(e => e.Attribute("id").Value == "DebugMenu").Remove();

                return ribbonDoc.ToString();
            }
            catch (Exception ex)
            {
                // Any failure while reading the resource, parsing it or finding the tab is
                // reported and shown to the user, and null is returned instead of ribbon XML.
                ErrorManager.ReportException(ex);
                SeoToolsUtils.Error("SeoTools", "Ribbon failed.", ex);
            }
            return null;
        }

        /// <summary>
        /// Keyed by Excel window handle so each window keeps its own backstage state; a window with
        /// no entry has not yet shown backstage.
        /// </summary>
        internal static readonly ConcurrentDictionary<IntPtr, bool> IsShowingBackStage = new ConcurrentDictionary<IntPtr, bool>();

        /// <summary>
        /// Only called on Excel 2010 and later, because only then does GetCustomUI add the
        /// backstage element with these callbacks.
        /// </summary>
        public void OnShowBackStage(object control)
        {
            IsShowingBackStage[ExcelDnaUtil.WindowHandle] = true;
        }

        public void OnHideBackStage(object control)
        {
            IsShowingBackStage[ExcelDnaUtil.WindowHandle] = false;
        }

        /// <summary>
        /// Categories that have their own ribbon menus; OtherConnectorsDynamicMenu leaves out
        /// suites whose category or identifier is one of these.
        /// </summary>
        private readonly string[] _connectorCategories = { "SEO", "Social", "AI" };

        /// <summary>
        /// Builds the catch-all menu from suites that are not hidden, not sponsored, not in
        /// IgnoreButtons and not tied to one of the dedicated categories by category or identifier.
        /// They are sorted by title and then grouped into one submenu per category.
        /// </summary>
        public string OtherConnectorsDynamicMenu(IRibbonControl control)
        {
            XElement areaDoc = new XElement(_ns + "menu");

            var suites1 = ConnectorManager.Instance.Value.Suites.Values.Where(e => !e.Hidden && !e.IsSponsored && !_connectorCategories.Contains(e.Category));
            var suites2 = suites1.Where(e => !_connectorCategories.Contains(e.Identifier) && !IgnoreButtons().Contains(e.Identifier));
            List<Suite> suites = suites2.OrderBy(e => e.Title).ToList();

            AttachSuitesToRibbonGrouped(areaDoc, suites);

            return areaDoc.ToString();
        }

        /// <summary>
        /// The control id is taken as a suite identifier; an unknown id returns an empty menu
        /// element, so Excel shows an empty dropdown.
        /// </summary>
        public string ButtonDynamicMenu(IRibbonControl control)
        {
            XElement areaDoc = new XElement(_ns + "menu");
            string identifier = control.Id;
            if (ConnectorManager.Instance.Value.Suites.ContainsKey(identifier))
            {
                Suite suite = ConnectorManager.Instance.Value.Suites[identifier];
                AttachConnectors(FilterConnectors(suite.Connectors.Values), null, areaDoc);
            }
            return areaDoc.ToString();
        }

        /// <summary>
        /// Suites left out of every generated menu; GoogleSheets and GoogleSearchConsole are opened
        /// instead by the fixed-identifier handlers further down.
        /// </summary>
        public string[] IgnoreButtons()
        {
            return new[] { "GoogleSearchConsole", "GoogleSheets", "Majestic" };
        }

        /// <summary>
        /// The control id is a category name. A suite whose identifier equals that name puts its
        /// connectors directly at the top, and the other suites in the category follow as submenus
        /// or buttons. For "SEO", the connectors of a suite with Identifier "SEO" come first, then
        /// a divider, then the suites whose Category is "SEO".
        /// </summary>
        public string CategoryDynamicMenu(IRibbonControl control)
        {
            string category = control.Id;
            XElement areaDoc = new XElement(_ns + "menu");
            var suites = ConnectorManager.Instance.Value.Suites.Values.Where(e => !e.Hidden && !e.IsSponsored && !IgnoreButtons().Contains(e.Identifier)).OrderBy(e => e.Title);

            AttachSuitesToRibbonFlat(areaDoc, suites.Where(e => e.Identifier == category).ToList(), suites.Where(e => e.Category == category && e.Identifier != category).ToList());

            return areaDoc.ToString();
        }

        /// <summary>
        /// Each separator takes a fresh id from _ribbonIdIndex because ribbon ids must be unique
        /// within the returned menu.
        /// </summary>
        public void InsertDivider(XElement parent)
        {
            var element = new XElement(_ns + "menuSeparator", new XAttribute("id", "element" + _ribbonIdIndex++));

            parent.Add(element);
        }

        /// <summary>
        /// Same as InsertDivider, but with a title so the separator shows a heading; AttachGroups
        /// uses it to name connector groups.
        /// </summary>
        public void InsertDividerWithLabel(XElement parent, string label)
        {
            var element = new XElement(_ns + "menuSeparator", new XAttribute("id", "element" + _ribbonIdIndex++), new XAttribute("title", label));

            parent.Add(element);
        }

        #region Controls helpers

        /// <summary>
        /// Non-empty categories become one submenu each, in alphabetical order. Suites with a null
        /// category are collected afterwards into a trailing "Other" submenu, which is added only
        /// when at least one such suite exists.
        /// </summary>
        private void AttachSuitesToRibbonGrouped(XElement xParent, List<Suite> suites)
        {
            List<string> categories = suites.Where(e => !string.IsNullOrEmpty(e.Category)).OrderBy(e => e.Category).Select(e => e.Category).Distinct().ToList();

            foreach (var suiteCategory in categories)
            {
                AttachGroupedSuitesCategories(xParent, suites, suiteCategory);
            }

            // attach other after categories
            if (suites.Where(e => e.Category == null).Count() > 0)
                AttachGroupedSuitesCategories(xParent, suites);


        }

        /// <summary>
        /// A null suiteCategory both labels the menu "Other" and selects suites whose Category is
        /// null. suites must be passed even though it defaults to null, because it is enumerated
        /// without a check.
        /// </summary>
        private void AttachGroupedSuitesCategories(XElement xParent, List<Suite> suites = null, string suiteCategory = null)
        {
            XElement xSuiteCategory = CreateMenu(suiteCategory ?? "Other");
            xParent.Add(xSuiteCategory);

            foreach (Suite suite in suites.Where(e => e.Category == suiteCategory).ToList())
            {
                AttachSuites(suite, xSuiteCategory);
            }
        }

        /// <summary>
        /// Connectors of the flat suites are merged, filtered and sorted into one top-level list.
        /// The other suites are sorted by title and attached after it, with a divider between the
        /// two parts only when both are non-empty.
        /// </summary>
        private void AttachSuitesToRibbonFlat(XElement xParent, List<Suite> flatSuites = null, List<Suite> suites = null)
        {
            flatSuites = flatSuites?.ToList() ?? new List<Suite>();
            suites = suites?.ToList() ?? new List<Suite>();

            // Order alphabetical
            List<Suite> __x__FlatSuites = suites.OrderBy(e => e.Title).ToList();

            // attach global connectors
            List<AbstractConnector> ___x__GlobalConnectors =
                FilterConnectors(flatSuites.SelectMany(e => e.Connectors.Values)).ToList();

            if (___x__GlobalConnectors.Any()) // add connectors to the main area ?
            {
                AttachConnectors(___x__GlobalConnectors, null, xParent);
            }

            // put a divider if there were some global connectors ?
            if (___x__GlobalConnectors.Any() && __x__FlatSuites.Any())
            {
                InsertDivider(xParent);
            }

            // attach remainings suites as submenus or direct links
            foreach (Suite suite in __x__FlatSuites)
            {
                AttachSuites(suite, xParent);
            }
        }

        /// <summary>
        /// A suite whose only visible connector has the suite's own title becomes a single button;
        /// a suite with several visible connectors becomes a submenu split into groups. A suite
        /// with no visible connectors adds nothing, and the parent is returned either way.
        /// </summary>
        private XElement AttachSuites(Suite suite, XElement xSuite = null, string suiteCategory = null)
        {
            List<AbstractConnector> connectors = FilterConnectors(suite.Connectors.Values).ToList();
            if (connectors.Count() == 1 && connectors.First().Title == suite.Title)
            {
                // we have a direct connector suite
                AttachConnectors(connectors, null, xSuite);
            }
            else if (connectors.Any()) // we have a child menu
            {
                XElement xMenu = CreateMenu(suite.Title);
                xSuite.Add(xMenu);
                AttachGroups(connectors, xMenu);
            }

            return xSuite;
        }

        /// <summary>
        /// Named groups are distinct and sorted, and "Other" is always appended last. For groups
        /// Rank, Links and Other the order is Links, Rank, Other. Labelled separators appear only
        /// when at least one named group exists; with only "Other", the connectors are listed
        /// without any heading.
        /// </summary>
        private XElement AttachGroups(IEnumerable<AbstractConnector> connectors, XElement xSuite = null)
        {
            // attach suite groups
            List<string> connectorGroups = connectors.Where(e => e.Group != "Other").Select(e => e.Group).Distinct().OrderBy(e => e).ToList();
            connectorGroups.Add("Other");
            foreach (string group in connectorGroups)
            {
                if (connectorGroups.Count > 1) // add divider with lable
                    InsertDividerWithLabel(xSuite, group);

                List<AbstractConnector> xConnectors = connectors.Where(e => e.Group == @group).OrderBy(e => e.Title).OrderBy(e => e.Title).ToList();
                AttachConnectors(xConnectors, null, xSuite);
            }

            return xSuite;
        }

        /// <summary>
        /// Each button's tag holds the connector's FullIdentifier, which OpenConnector later passes
        /// to ShowConnector. With xAfter given, buttons are chained one after another behind it in
        /// input order; otherwise they are appended to xParent. Returns the last button created, or
        /// null when connectors is empty.
        /// </summary>
        private XElement AttachConnectors(IEnumerable<AbstractConnector> connectors, XElement xAfter = null, XElement xParent = null)
        {
            XElement xConnector = null;

            foreach (AbstractConnector connector in connectors)
            {
                xConnector =
                    new XElement(_ns + "button",
                                 new XAttribute("label", EscapeAmp(connector.Title)),
                                 new XAttribute("id", "element" + _ribbonIdIndex++),
                                 new XAttribute("tag", connector.FullIdentifier),
                                 new XAttribute("onAction", "OpenConnector"));

                // A screentip is added only when help text exists, so connectors without help show
                // just their label.
                if (!string.IsNullOrEmpty(connector.HelpText))
                {
                    var screenTip = new XAttribute("screentip", connector.HelpText);
                    xConnector.Add(screenTip);
                }

                if (xAfter != null)
                {
                    xAfter.AddAfterSelf(xConnector);
                    xAfter = xConnector;
                }
                else
                {
                    xParent.Add(xConnector);
                }
            }

            return xConnector;
        }

        /// <summary>
        /// Every menu consumes a new id from the same counter as buttons and separators.
        /// </summary>
        public XElement CreateMenu(string label)
        {
            return new XElement(_ns + "menu",
                                new XAttribute("label", EscapeAmp(label)),
                                new XAttribute("id", "element" + _ribbonIdIndex++));
        }

        /// <summary>
        /// Office ribbon labels treat a single "&amp;" as an accelerator marker, so doubling it
        /// shows a literal ampersand: "Links &amp; Anchors" becomes "Links &amp;&amp; Anchors".
        /// </summary>
        private string EscapeAmp(string label)
        {
            return label.Replace("&", "&&");
        }

        /// <summary>
        /// Drops hidden connectors and sorts the rest by title; callers that group connectors rely
        /// on this order inside each group.
        /// </summary>
        private IEnumerable<AbstractConnector> FilterConnectors(IEnumerable<AbstractConnector> connectors)
        {
            return connectors
                .Where(e => !e.Hidden)
                .OrderBy(e => e.Title);
        }

        /// <summary>
        /// Searches only the first tab; First throws InvalidOperationException when no element of
        /// that type has the id.
        /// </summary>
        private XElement GetElement(XElement doc, string elementType, string id)
        {
            return doc.GetElements("ribbon.tabs.tab", _ns).First().Descendants(_ns + elementType)
                .First(e => (string)e.Attribute("id") == id);
        }

        #endregion

        #region Events

        /// <summary>
        /// Loads the image resource named by the control's tag and then decorates it according to
        /// _updatedCountImgSuffix: the loading overlay, no change for "0", or a drawn number badge
        /// for any other value.
        /// </summary>
        public System.Drawing.Bitmap GetManageImage(IRibbonControl control)
        {
            Bitmap manageImage = (System.Drawing.Bitmap)SeoToolsUIProperties.Resources.ResourceManager.GetObject(control.Tag);

            switch (_updatedCountImgSuffix)
            {
                case "loading":
                    Bitmap loadingImage = (System.Drawing.Bitmap)SeoToolsUIProperties.Resources.ResourceManager.GetObject("updatedCount16x16_loading");
                    return Overlay(manageImage, loadingImage);
                case "0":
                    return manageImage;
                default:
                    DrawANumberOnImage(manageImage, _updatedCountImgSuffix);
                    return manageImage;
            }
        }

        /// <summary>
        /// Paints a red ellipse near the top right and writes the number in white. One digit uses
        /// the smallest ellipse (17x18 at 14,2) with a 15-unit font. Two digits, such as "12", use
        /// a 20x19 ellipse with a 12-unit font. Three or more digits use a 22x21 ellipse with an
        /// 11-unit font. Text rectangles are placed relative to the image's right edge.
        /// </summary>
        private void DrawANumberOnImage(Bitmap manageImage, string numberStr)
        {
            using (Graphics graphics = Graphics.FromImage(manageImage))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                graphics.FillEllipse(Brushes.Red, new RectangleF(14.0f, 2.0f, 17.0f, 18.0f));

                RectangleF textRectangle = new RectangleF(manageImage.Width - 16, 3, 16, 16);
                // GraphicsUnit.World measures the font in the image's own drawing units, so the
                // size does not depend on screen DPI.
                System.Drawing.Font font = new System.Drawing.Font("Arial", 15, FontStyle.Bold, GraphicsUnit.World);

                if (numberStr.Length == 2)
                {
                    graphics.FillEllipse(Brushes.Red, new RectangleF(12.0f, 1.0f, 20.0f, 19.0f));
                    textRectangle = new RectangleF(manageImage.Width - 19, 4, 24, 18);
                    font.Dispose();
                    font = new System.Drawing.Font("Arial", 12, FontStyle.Bold, GraphicsUnit.World);
                }
                else if (numberStr.Length > 2)
                {
                    graphics.FillEllipse(Brushes.Red, new RectangleF(10.0f, 1.0f, 22.0f, 21.0f));
                    textRectangle = new RectangleF(manageImage.Width - 21, 5, 30, 20);
                    font.Dispose();
                    font = new System.Drawing.Font("Arial", 11, FontStyle.Bold, GraphicsUnit.World);
                }

                graphics.DrawString(numberStr, font, Brushes.White, textRectangle);
                font.Dispose();
            }
        }

        /// <summary>
        /// Draws the overlay onto the base bitmap itself, pinned to the top edge and 2 pixels from
        /// the right: for a 32-wide base and a 16-wide overlay, x is 14.
        /// </summary>
        private Bitmap Overlay(Bitmap baseBitmap, Bitmap overlayBitmap)
        {
            using (Graphics g = Graphics.FromImage(baseBitmap))
            {
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                overlayBitmap.MakeTransparent();
                System.Drawing.Point newImgPos = new System.Drawing.Point(baseBitmap.Width - overlayBitmap.Width - 2/*padding*/, 0);
                g.DrawImage(overlayBitmap, newImgPos);
            }
            return baseBitmap;
        }

        /// <summary>
        /// The control's tag names the resource to load.
        /// </summary>
        public System.Drawing.Bitmap GetImage(IRibbonControl control)
        {
            return (System.Drawing.Bitmap)SeoToolsUIProperties.Resources.ResourceManager.GetObject(control.Tag);
        }

        /// <summary>
        /// Only the update button is handled; any other tag throws, so this callback must be wired
        /// to that button alone.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            if (control.Tag == "updateAddinButton")
                return UpdateAddin.AddinUpdateDownloaded ? "Restart Excel to install the latest version" : "Update SeoTools Addin";
            throw new NotImplementedException(@"Unknown Ribbon button tag: " + control.Tag);
        }

        /// <summary>
        /// Declared async void because ribbon callbacks cannot be awaited. The edit-mode check
        /// comes first, so nothing happens while a cell is being edited.
        /// </summary>
        public async void GetAction(IRibbonControl control)
        {
            if (CheckForEditMode()) return;

            if (control.Tag == "updateAddinButton")
                await UpdateAddin.DownloadNewAddin();
            else
                throw new NotImplementedException(@"Unknown Ribbon button tag: " + control.Tag);
        }

        /// <summary>
        /// Visible only for the update button, and only while the settings report that an update is
        /// available.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            return (control.Tag == "updateAddinButton" && SeoToolsSettings.Instance.AddinUpdateAvailable);
        }

        /// <summary>
        /// Every other tag is always enabled; the update button is disabled once the download has
        /// finished, when its label asks for a restart instead.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            return (control.Tag != "updateAddinButton" || !UpdateAddin.AddinUpdateDownloaded);
        }

        /// <summary>
        /// The tag has the form "Function" or "Function:Feature". When a feature part is present
        /// and RequireRegistration returns false, nothing changes. Otherwise the cell formula is
        /// saved, "=Function()" is written with OpeningFunctionWizard raised for the duration of
        /// the write, and Excel's function wizard opens on it. If the wizard returns false, the
        /// saved formula is put back.
        /// </summary>
        public void FunctionsClick(IRibbonControl control)
        {
            Application instance = SeoToolsFunctions.ExcelApplication;
            Range activeCell = instance.ActiveCell;
            string activeCellFormula = activeCell.Formula.ToString();
            string[] parts = control.Tag.Split(':');
            if (parts.Length > 1 && !StoreManager.RequireRegistration(SeoToolsConfig.GetStoreFeature(parts[1])))
                return;

            try
            {
                SeoToolsUtils.OpeningFunctionWizard = true;
                activeCell.Formula = "=" + parts[0] + "()";
            }
            finally
            {
                // Reset in finally so the flag never stays raised when writing the formula throws.
                SeoToolsUtils.OpeningFunctionWizard = false;
            }

            if (!instance.Dialogs[XlBuiltInDialog.xlDialogFunctionWizard].Show())
                activeCell.Formula = activeCellFormula;
        }

        #region web UI buttons

        /// <summary>
        /// Each of these handlers opens the task pane wizard of the named type.
        /// </summary>
        public void CsQueryOnUrl_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.Show<CsQueryOnUrlWizard>();
        }

        public void GetTextOnUrl_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.Show<GetTextOnUrlWizard>();
        }

        public void JsonPathOnUrl_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.Show<JsonPathOnUrlWizard>();
        }

        public void RegexpFindOnUrl_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.Show<RegexpFindOnUrlWizard>();
        }

        public void XPathOnUrl_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.Show<XPathOnUrlWizard>();
        }

        /// <summary>
        /// The tag holds the address to open; an empty tag does nothing.
        /// </summary>
        public void OpenWebsite(IRibbonControl control)
        {
            if (!string.IsNullOrEmpty(control.Tag))
                SeoToolsUtils.OpenWebpage(control.Tag);
        }

        #endregion

        #region web wizards

        /// <summary>
        /// Starts invalidation of the whole ribbon without awaiting it, so this returns before
        /// Excel has re-queried the controls.
        /// </summary>
        public void Refresh()
        {
            InvalidateOnMainThread();
        }

        /// <summary>
        /// The tag is the connector's FullIdentifier set by AttachConnectors.
        /// </summary>
        public void OpenConnector(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.ShowConnector(control.Tag);
        }

        public void OpenFunctionConnector(IRibbonControl control)
        {
            FunctionConnectorManager.Instance.Show(control.Tag);
        }

        #endregion

        /// <summary>
        /// Records the command before asking the running functions to stop.
        /// </summary>
        public void StopButton_Click(IRibbonControl control)
        {
            Tracking.Tracker.Command("stop_calculation");
            SeoToolsFunctions.StopUdfProcessing();
        }

        public void AboutButton_Click(IRibbonControl control)
        {
            Tracking.Tracker.UiOpened("about");
            WindowFactory.BuildAboutWindow().ShowDialog();
        }

        /// <summary>
        /// The config file is read, parsed and saved back before notepad is started, so a file that
        /// cannot be read or parsed never gets opened. Any exception along the way, including from
        /// starting the process, is swallowed and nothing is shown.
        /// </summary>
        public void OpenConfigInNotepadButton_Click(IRibbonControl control)
        {
            // #338
            try
            {
                // test read, fails if config has wrong xml and could not be read for some other reason
                string iostring = System.IO.File.ReadAllText(SeoToolsSettings.ConfigFilePath.FullName);
                XmlDocument doc = new XmlDocument();
                doc.Load(SeoToolsSettings.ConfigFilePath.FullName);
                doc.Save(SeoToolsSettings.ConfigFilePath.FullName);

                Process.Start("notepad.exe", SeoToolsSettings.ConfigFilePath.FullName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Edits a copy of the global HTTP settings; a null result from the dialog leaves the
        /// stored settings unchanged.
        /// </summary>
        public void GlobalHttpSettingsButton_Click(IRibbonControl control)
        {
            var controller = new UIHttpSettingsController(
                SeoToolsSettings.Instance.GlobalHttpSettings, false, true, true, true, true,
                resultMode: SeoToolsUIViewModels.UIHttpSettings.UIResultMode.UIResultModeXmlString);
            HttpSettings res = controller.Show();
            if (res != null)
                SeoToolsSettings.Instance.GlobalHttpSettings = res;
        }

        /// <summary>
        /// Reaching the Excel application may throw and is then ignored; in that case the dialog
        /// still opens with default settings but its result is discarded. The active cell is
        /// captured before the dialog, so the formula goes to the cell that was active when the
        /// button was pressed.
        /// </summary>
        public void HttpSettingsButton_Click(IRibbonControl control)
        {
            Application xlApp = null;
            try { xlApp = SeoToolsFunctions.ExcelApplication; }
            catch { /* noop */ }
            Range cell = null;
            var cfg = new HttpSettings();
            if (xlApp != null)
            {
                cell = xlApp.ActiveCell;
            }
            var controller = new UIHttpSettingsController(cfg);
            HttpSettings res = controller.Show();
            if (res != null && cell != null)
                cell.Formula = "=" + res.SerializeAsFormula();
        }

        public void WhatsNewButton_Click(IRibbonControl control)
        {
            SeoToolsUtils.ShowWhatsNew();
        }

        #region debug buttons

        public void DebugStoreVerify_Click(IRibbonControl control)
        {
            StoreManager.Instance.Verify(SeoToolsSettings.Instance.StoreProxy);
        }

        public void DebugStoreClear_Click(IRibbonControl control)
        {
            StoreManager.Instance.RemoveActivation();
        }

        public void DebugShowExcelDnaLog_Click(IRibbonControl control)
        {
            LogDisplay.Show();
        }

        public void WhoIsEditor_Click(IRibbonControl control)
        {
            var controller = new UITldEditorController();
            controller.ShowDialog();
        }

        /// <summary>
        /// Settings are reloaded first, then connectors are reinitialised.
        /// </summary>
        public void ReloadSettingsButton_Click(IRibbonControl control)
        {
            SeoToolsSettings.Instance.Init(false);
            ConnectorManager.Instance.Value.Init();
        }

        public void ErrorSettingsButton_Click(IRibbonControl control)
        {
            ErrorManager.Instance.ShowErrorRules();
        }

        public void StringBuilderTool_Click(IRibbonControl control)
        {
            StringBuilderTool stringBuilderTool = new StringBuilderTool();
            stringBuilderTool.ShowDialog();
        }

        #endregion

        public void ProRegisterButton_Click(IRibbonControl control)
        {
            WindowFactory.BuildRegisterWindow(null, null).ShowDialog();
        }

        public void ConvertFormulasButton_Click(IRibbonControl control)
        {
            ConvertFormulasWindow convertFormulasWindow = new ConvertFormulasWindow();
        }
        public void RecalculateButton_Click(IRibbonControl control)
        {
            RecalculateWindow recalculateWindow = new RecalculateWindow();
        }

        /// <summary>
        /// Opens the start window with 0 as its argument, modally.
        /// </summary>
        public void ProStartButton_Click(IRibbonControl control)
        {
            WindowFactory.BuildStartWindow(0).ShowDialog();
        }

        #endregion

        #region Connectors

        /// <summary>
        /// GoogleSheets and GoogleSearchConsole are in IgnoreButtons and so absent from the
        /// generated menus; these handlers open connectors by fixed full identifiers.
        /// </summary>
        public void GoogleSheets_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.ShowConnector("GoogleSheets.GetRange");
        }

        public void GoogleAnalytics_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.ShowConnector("GoogleAnalytics.BuildReport");
        }

        public void GoogleSearchConsole_Click(IRibbonControl control)
        {
            TaskPaneWizardManager.Instance.ShowConnector("GoogleSearchConsole.SearchAnalytics");
        }

        /// <summary>
        /// Declared async void so the ribbon callback returns while the spider wizard task runs.
        /// </summary>
        public async void Spider_Click(IRibbonControl control)
        {
            await ExcelTaskUtil.FixSyncContext(SpiderManager.Instance.ShowWizardAsync());
        }

        public void OpenSuggestions_Click(IRibbonControl control)
        {
            SeoToolsUtils.OpenWebpage(SeoToolsConfig.URL_SUGGESTIONS);
        }

        public void ConnectorsManager_Click(IRibbonControl control)
        {
            // Installs Excel-DNA's ExcelSynchronizationContext on the calling thread before the
            // dialog opens, so awaited work started from it continues through Excel's main-thread
            // context.
            SynchronizationContext.SetSynchronizationContext(new ExcelSynchronizationContext());
            var controller = new SeoTools.Connectors.Wizard.UI.UIConnectorsController(_wizardConnectorRepository);
            controller.Show();
        }
        #endregion

        /// <summary>
        /// Static so the static invalidation helpers can reach it; OnLoad sets it.
        /// </summary>
        private static IRibbonUI _ribbon { get; set; }

        /// <summary>
        /// Assigning Interactive to itself changes nothing while Excel is ready, but the COM call
        /// throws while a cell is being edited. Any exception is taken as edit mode: a modal
        /// warning is shown and true is returned so callers abort, as GetAction does.
        /// </summary>
        public static bool CheckForEditMode()
        {
            try
            {
                var xlApp = SeoToolsFunctions.ExcelApplication;
                xlApp.Interactive = xlApp.Interactive;
                return false;
            }
            catch (Exception)
            {
                var errorModel = new SeoToolsUIViewModels.UIAlertModel
                {
                    WindowTitle = "SeoTools",
                    Title = "Edit Mode",
                    Icon = SeoToolsUIViewModels.UIAlertModel.Icons.Warn,
                    InfoItems = new[]
                    {
                        new SeoToolsUIViewModels.UIAlertModel.InfoItem
                        {
                            Header = "Message",
                            Info = "You are in Edit Mode, please stop editing the cell and retry"
                        }
                    }
                };
                // SetupWindow is applied before ShowDialog so the alert gets its window setup
                // before it blocks.
                SeoToolsUIWindows.Window window = new SeoToolsUIViews.UIAlertWindow(errorModel);
                WindowFactory.SetupWindow(window);
                window.ShowDialog();
                return true;
            }
        }
    }
}
