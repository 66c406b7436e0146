/*
 * Owns the lifetime of one Excel custom task pane that shows a WPF view. Subclasses supply the
 * view, title and view identifier. Every Show discards any existing pane and builds a new one
 * docked on the left. Hiding the pane deletes it, except while Backstage is showing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;

namespace SeoTools.UI.TaskPaneWizard.TaskPane
{
    public abstract class TaskPaneController
    {
        private CustomTaskPane _ctp;
        internal readonly Guid CtpId;

        protected TaskPaneController()
        {
            CtpId = Guid.NewGuid();
        }

        protected abstract UIElement GetView();
        protected abstract string GetTitle();
        protected abstract string GetViewIdentifier();

        public virtual void Show()
        {
            try
            {
                // An existing pane is detached and deleted first, so each Show gets a new pane and
                // a new view from GetView.
                if (_ctp != null)
                    DetachAndDelete();

                CreateTaskPaneForWindow();

                _ctp.Visible = true;
            }
            catch (Exception)
            {
                // Any failure deletes the half-built pane before the exception is rethrown, so a
                // later Show starts from a clean state.
                DeleteTaskPane();

                throw;
            }
        }

        private void CreateTaskPaneForWindow()
        {
            var title = GetTitle();
            var viewIdentifier = GetViewIdentifier();
            _ctp = CustomTaskPaneFactory.CreateCustomTaskPane(typeof(TaskPaneWpfHost), title);
            _ctp.DockPosition = MsoCTPDockPosition.msoCTPDockPositionLeft;
            _ctp.Width = SeoToolsUtils.ScaleForDpi(SeoToolsConfig.DEFAULT_CTP_WIDTH);

            var host = (TaskPaneWpfHost)_ctp.ContentControl;
            host.Content = GetView();

            _ctp.VisibleStateChange += new CustomTaskPaneEvents_VisibleStateChangeEventHandler(inst =>
            {
                // A pane hidden while Backstage is showing for the current window is not
                // destroyed. It is only removed from the active views and deleted when the user
                // hides it outside Backstage.
                var hack = Ribbon.IsShowingBackStage.ContainsKey(ExcelDnaUtil.WindowHandle) && Ribbon.IsShowingBackStage[ExcelDnaUtil.WindowHandle];

                if (!inst.Visible && !hack)
                {
                    ActiveTaskPaneViews.RemoveTaskPaneViewByViewIdentifier(viewIdentifier, true);
                    DetachAndDelete();
                }
            });
        }

        internal void DetachAndDelete()
        {
            ((TaskPaneWpfHost)_ctp?.ContentControl)?.DetachChild();

            DeleteTaskPane();
        }

        private void DeleteTaskPane()
        {
            _ctp?.Delete();
            _ctp = null;
        }
    }
}
