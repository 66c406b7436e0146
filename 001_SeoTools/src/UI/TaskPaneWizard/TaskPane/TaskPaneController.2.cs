using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using System;
using System.Windows;

namespace SeoTools.UI.TaskPaneWizard.TaskPane
{
    public abstract class TaskPaneController
    {
        private CustomTaskPane _pane;
        internal readonly Guid instanceId = Guid.NewGuid();

        protected abstract UIElement GetView();
        protected abstract string GetTitle();
        protected abstract string GetViewIdentifier();

        protected TaskPaneController() { }

        public virtual void Show()
        {
            // If creation fails, any pane already made is deleted before the exception is
            // rethrown.
            try
            {
                ReleasePane();
                Create();
                _pane.Visible = true;
            }
            catch (Exception)
            {
                Close();
                throw;
            }
        }

        private void Create()
        {
            var title = GetTitle();
            var paneId = GetViewIdentifier();

            _pane = CustomTaskPaneFactory.CreateCustomTaskPane(
                typeof(TaskPaneWpfHost),
                title);

            _pane.DockPosition = MsoCTPDockPosition.msoCTPDockPositionLeft;

            _pane.Width = SeoToolsUtils.ScaleForDpi(SeoToolsConfig.DEFAULT_CTP_WIDTH);

            ((TaskPaneWpfHost) _pane.ContentControl).Content = GetView();

            // Hiding the pane closes it in the navigator and deletes it, except while the ignore
            // flag is set for the current Excel window.
            _pane.VisibleStateChange += pane =>
            {
                // ContainsKey avoids a lookup failure for windows that have no flag entry.
                var ignoreEvents = Ribbon.IgnoreEvents.ContainsKey(ExcelDnaUtil.WindowHandle)
                    && Ribbon.IgnoreEvents[ExcelDnaUtil.WindowHandle];

                if (!pane.Visible && !ignoreEvents)
                {
                    TaskPaneNavigator.ClosePane(paneId, true);

                    ReleasePane();
                }
            };
        }

        internal void ReleasePane()
        {
            ((TaskPaneWpfHost)_pane?.ContentControl)?.RemoveContent();

            Close();
        }

        private void Close()
        {
            _pane?.Delete();

            // Clearing the field makes repeated Close calls do nothing.
            _pane = null;
        }
    }
}
