/*
 * Keeps a process-wide registry of task pane views keyed by view identifier, each pairing a view
 * model with the controller that hosts it. ManageTaskPaneView registers the new view, displacing
 * any earlier entry under the same identifier, and then forgets the old identifier's entry without
 * detaching its pane. Every read and write of the dictionary happens under one static lock.
 */
using System.Collections.Generic;
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Components;

namespace SeoTools.UI.TaskPaneWizard
{
    internal class ActiveTaskPaneViews
    {
        private static readonly object LockObject = new object();

        private static readonly Dictionary<string, TaskPaneView> AllActiveTaskPaneViews =
            new Dictionary<string, TaskPaneView>();


        internal static void ManageTaskPaneView(string oldViewIdentifier, string newViewIdentifier,
            UIWizardViewModel viewModel, TaskPaneWizardController taskPaneWizardController)
        {
            if (viewModel != null && !string.IsNullOrEmpty(newViewIdentifier))
            {
                viewModel.OwnerWindow = SeoToolsFunctions.ActiveExcelHwnd;

                lock (LockObject)
                {
                    // A view still owned by the same controller is replaced without closing its pane.
                    var retainsView = AllActiveTaskPaneViews.ContainsKey(newViewIdentifier)
                                      && AllActiveTaskPaneViews[newViewIdentifier].TaskPaneWizardController
                                          .CtpId == taskPaneWizardController.CtpId;
                    // If the existing entry under this identifier belongs to a different
                    // controller (another CtpId), that controller is detached and deleted before
                    // the entry is replaced. If it belongs to the same controller, only the entry
                    // is dropped, so the open pane stays.
                    RemoveTaskPaneViewByViewIdentifier(newViewIdentifier, detachAndDelete: !retainsView);

                    AllActiveTaskPaneViews[newViewIdentifier] = new TaskPaneView
                    {
                        ViewIdentifier = newViewIdentifier, ViewModel = viewModel,
                        TaskPaneWizardController = taskPaneWizardController
                    };
                }
            }

            // The old identifier is removed only when a new identifier was given, and with
            // detachAndDelete false, so its entry is forgotten without closing its controller's
            // pane.
            if (!string.IsNullOrEmpty(oldViewIdentifier) && !string.IsNullOrEmpty(newViewIdentifier))
            {
                RemoveTaskPaneViewByViewIdentifier(oldViewIdentifier, detachAndDelete: false);
            }
        }

        internal static void RemoveTaskPaneViewByViewIdentifier(string viewIdentifier,
            bool detachAndDelete = true)
        {
            if (string.IsNullOrWhiteSpace(viewIdentifier))
            {
                return;
            }

            lock (LockObject)
            {
                if (AllActiveTaskPaneViews.ContainsKey(viewIdentifier))
                {
                    // The parameter defaults to true, so a caller that passes only an identifier
                    // also closes that view's controller.
                    if (detachAndDelete)
                    {
                        AllActiveTaskPaneViews[viewIdentifier].TaskPaneWizardController.DetachAndDelete();
                    }

                    AllActiveTaskPaneViews.Remove(viewIdentifier);
                }
            }
        }
    }

    internal class TaskPaneView
    {
        internal string ViewIdentifier { get; set; }

        internal UIWizardViewModel ViewModel { get; set; }


        internal TaskPaneWizardController TaskPaneWizardController { get; set; }
    }
}
