/*
 * Keeps a process-wide registry of open task-pane views, keyed by view identifier and guarded by
 * one lock. Registering a view replaces any entry with the same identifier, detaching and deleting
 * the old pane unless it belongs to the same custom task pane. It then drops the old identifier's
 * entry without detaching it. Removal called on its own detaches and deletes by default.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using log4net;
using Newtonsoft.Json;
using SeoToolsUI.TaskPaneWizard;
using SeoToolsUI.TaskPaneWizard.Components;

namespace SeoTools.UI.TaskPaneWizard
{
	internal class ActiveTaskPaneViews
	{
		private static readonly object LockObject = new object();

		private static readonly Dictionary<string, TaskPaneView> AllActiveTaskPaneViews =
			new Dictionary<string, TaskPaneView>();

		internal static void ManageTaskPaneView(string oldViewIdentifier,
			string newViewIdentifier,
			UIWizardViewModel viewModel,
			TaskPaneWizardController taskPaneWizardController)
		{
			if (viewModel != null && !String.IsNullOrEmpty(newViewIdentifier))
			{
				viewModel.OwnerWindow = SeoToolsFunctions.ActiveExcelHwnd;

				lock (LockObject)
				{
					// don't detach & delete if it will be overwritten anyway
					bool skipDetachAndDelete =
						AllActiveTaskPaneViews.ContainsKey(newViewIdentifier) &&
						AllActiveTaskPaneViews[newViewIdentifier].TaskPaneWizardController.CtpId ==
						taskPaneWizardController.CtpId;

					// Example: re-registering "a" from the same pane id only swaps the entry; from
					// a different pane id, the earlier pane is detached and deleted first.
					RemoveTaskPaneViewByViewIdentifier(newViewIdentifier, !skipDetachAndDelete);
					AllActiveTaskPaneViews[newViewIdentifier] = new TaskPaneView
					{
						ViewIdentifier = newViewIdentifier,
						ViewModel = viewModel,
						TaskPaneWizardController = taskPaneWizardController
					};
				}
			}

			// This runs outside the lock and even when the view model is null, but only when both
			// identifiers are set; the old entry is removed without detaching its pane.
			if (!String.IsNullOrEmpty(oldViewIdentifier) && !String.IsNullOrEmpty(newViewIdentifier))
				RemoveTaskPaneViewByViewIdentifier(oldViewIdentifier, false);
		}

		internal static void RemoveTaskPaneViewByViewIdentifier(string viewIdentifier, bool detachAndDelete = true)
		{
			if (String.IsNullOrWhiteSpace(viewIdentifier))
				return;

			lock (LockObject)
			{
				if (AllActiveTaskPaneViews.ContainsKey(viewIdentifier))
				{
					if (detachAndDelete)
						AllActiveTaskPaneViews[viewIdentifier].TaskPaneWizardController.DetachAndDelete();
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
