using SeoToolsUI.TaskPaneWizard.Components;
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Holds at most one registered pane per key. Every read or write of the map happens under
/// syncRoot.
/// </summary>
internal class TaskPaneNavigator
{
    private static readonly object syncRoot;
    private static readonly Dictionary<string, PaneRegistration> registrations;
    /// <summary>
    /// Registers viewModel under key and replaces any pane already held there, then unregisters
    /// previousKey. A null view model or empty key skips registration. previousKey is dropped only
    /// when key is non-empty, even if nothing was registered.
    /// </summary>
    internal static void ShowPane(string previousKey, string key, UIWizardViewModel viewModel, SeoTools.UI.TaskPaneWizard.TaskPaneWizardController controller)
    {
        if (viewModel != null && !IsEmpty(key))
        {
            AssignOwner(viewModel, SeoTools.SeoToolsFunctions.ActiveExcelHwnd);
            object lockObject = syncRoot;
            bool lockTaken = false;
            try
            {
                EnterLock(lockObject, ref lockTaken);
                // When the same controller instance registers again, its pane is not released,
                // because it goes on using it. A pane from a different controller is released
                // first.
                bool sameController = registrations.ContainsKey(key) && registrations[key].Controller.CtpId == controller.CtpId;
                // ClosePane takes syncRoot again. Monitor is re-entrant on one thread, so this
                // does not block.
                ClosePane(key, !sameController);
                registrations[key] = new PaneRegistration
                {
                    Key = key,
                    ViewModel = viewModel,
                    Controller = controller
                };
            }

            finally
            {
                if (lockTaken)
                {
                    ExitLock(lockObject);
                }
            }
        }

        if (!IsEmpty(previousKey) && !IsEmpty(key))
        {
            // The previous pane is only forgotten, without DetachAndDelete, and this happens outside
            // the lock.
            ClosePane(previousKey, false);
        }
    }

    /// <summary>
    /// Null, empty or whitespace keys and unknown keys do nothing. With release false, the entry is
    /// removed but its controller is not told to release the pane.
    /// </summary>
    internal static void ClosePane(string key, bool release = true)
    {
        if (IsBlank(key))
        {
            return;
        }

        object lockObject = syncRoot;
        bool lockTaken = false;
        try
        {
            EnterLock(lockObject, ref lockTaken);
            if (registrations.ContainsKey(key))
            {
                if (release)
                {
                    registrations[key].Controller.DetachAndDelete();
                }

                registrations.Remove(key);
            }
        }

        finally
        {
            if (lockTaken)
            {
                ExitLock(lockObject);
            }
        }
    }

    public TaskPaneNavigator()
    {
    }
    static TaskPaneNavigator()
    {
        syncRoot = CreateSyncObject();
        registrations = new Dictionary<string, PaneRegistration>();
    }
    internal static bool IsEmpty(string text)
    {
        return string.IsNullOrEmpty(text);
    }
    internal static void AssignOwner(UIWizardViewModel viewModel, IntPtr owner)
    {
        viewModel.OwnerWindow = owner;
    }
    internal static void EnterLock(object lockObject, ref bool lockTaken)
    {
        Monitor.Enter(lockObject, ref lockTaken);
    }
    internal static void ExitLock(object lockObject)
    {
        Monitor.Exit(lockObject);
    }
    internal static bool IsBlank(string text)
    {
        return string.IsNullOrWhiteSpace(text);
    }
    internal static object CreateSyncObject()
    {
        return new object();
    }
}
