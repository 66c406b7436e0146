/*
 * Adapts one connector suite to the side-panel wizard: identity, title, icon, sponsorship and
 * views all come from the suite, and sign-in is delegated to the suite's authenticator. Init must
 * be given a suite before anything else is used, since every property reads Suite. Command lists
 * are built on demand: signed-out users get the optional settings command ahead of the shared
 * help, source and author commands. Signed-in users get the shared list plus, in debug mode,
 * commands that build the current view's model and open it in the template editor or the debugger.
 */
using SeoTools.UI.TaskPaneWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Connectors.Resources;
using SeoTools.Connectors.UI;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;
using Tracker = SeoTools.Tracking.Tracker;

namespace SeoTools.Connectors
{
    public class ConnectorWizard : TaskPaneWizard
    {
        public event EventHandler<ConnectorReloadEventArgs> Reload;

        public Suite Suite { get; private set; }
        public override string Identifier => Suite.Identifier;
        public override string Title => Suite.Title;
        public override bool RequirePro => true;
        public override bool IsSponsored => Suite.IsSponsored;
        public override string CustomIconId => Suite.CustomIconId;

        public void Init(Suite suite)
        {
            // Null is rejected here, so a missing suite fails at setup rather than later with a
            // null reference in a property.
            Suite = suite ?? throw new ArgumentNullException(nameof(suite));
        }

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            return Suite.GetWizardViews();
        }

        /// <summary>
        /// A suite with no authenticator counts as signed in, so suites without sign-in are never
        /// blocked.
        /// </summary>
        public override bool IsAuthenticated => Suite.Authenticator == null || Suite.Authenticator.IsAuthenticated();

        protected override Task ServiceLogin(CancellationTokenSource cancellationTokenSource)
        {
            return Suite.Authenticate(cancellationTokenSource);
        }

        protected override void ServiceLogout()
        {
            Suite.Authenticator?.Logout();
        }

        public override bool IsServiceLogin => Suite.Authenticator != null;

        protected override IEnumerable<TaskPaneWizardCommand> GetSignedOutCommands()
        {
            var commands = GetSharedCommands();
            // When present, the settings command is put ahead of the shared commands.
            var settingsCommand = Suite.GetSettingsCommand();
            if (settingsCommand != null)
            {
                commands = new[] { settingsCommand }.Concat(commands);
            }
            return commands;
        }

        protected override IEnumerable<TaskPaneWizardCommand> GetSignedInCommands()
        {
            var commands = new List<TaskPaneWizardCommand>(GetSharedCommands());

            if (SeoToolsSettings.Instance.DebugMode)
            {
                commands.Add(new TaskPaneWizardCommand
                {
                    Title = "Debug:Razor editor",
                    CommandHandler = async (wizard, view) =>
                    {
                        // Connectors are looked up by the suite and view identifiers joined with a
                        // dot, e.g. suite "A" and view "B" give "A.B".
                        var connector = ConnectorManager.Instance.Value.GetInitializedConnector(Suite.Identifier + "." + view.Identifier);
                        // The view's own page cursor is used when it supplies one; otherwise the
                        // wizard's cursor is used.
                        var cursor = view.GetPageCursor != null ? view.GetPageCursor() : GetPageCursor();
                        var model = await connector.GetModel(view.GetValues(), cursor);
                        // The editor receives the connector's template method rather than a
                        // template, so it can fetch the template itself.
                        new UIRazorEditorController(model, connector.GetRazorTemplate).ShowDialog();
                    }
                });
                commands.Add(new TaskPaneWizardCommand
                {
                    Title = "Debug:Debugger",
                    CommandHandler = async (wizard, view) =>
                    {
                        // Returns quietly when the view fails validation, before any model is
                        // built.
                        if (!ValidateViewFromDebugger())
                        {
                            return;
                        }
                        var connector = ConnectorManager.Instance.Value.GetInitializedConnector(Suite.Identifier + "." + view.Identifier);
                        var cursor = view.GetPageCursor != null ? view.GetPageCursor() : GetPageCursor();
                        var model = await connector.GetModel(view.GetValues(), cursor);
                        await connector.ShowDebugger(model, cursor);
                    }
                });
            }
            return commands;
        }

        private IEnumerable<TaskPaneWizardCommand> GetSharedCommands()
        {
            var commands = new List<TaskPaneWizardCommand>();
            var helpCommand = Suite.GetHelpCommand();
            if (helpCommand != null)
            {
                commands.Add(helpCommand);
            }
            // Sponsored suites do not get the general link about writing connectors.
            if (!Suite.IsSponsored)
            {
                commands.Add(new TaskPaneWizardCommand
                {
                    Title = "Learn how to create Connectors",
                    CommandHandler = (wizard, view) =>
                    {
                        SeoToolsUtils.OpenWebpage("https://github.com/calmevik/SeoTools-for-Excel-Connectors/wiki/RestConnector");
                    }
                });
            }
            var sourceCommand = Suite.GetSourceCommand();
            if (sourceCommand != null)
            {
                commands.Add(sourceCommand);
            }
            var authorCommand = Suite.GetAuthorCommand();
            if (authorCommand != null)
            {
                commands.Add(authorCommand);
            }
            if (SeoToolsSettings.Instance.DebugMode)
            {
                commands.Add(new TaskPaneWizardCommand
                {
                    Title = "Debug:Reload connectors",
                    CommandHandler = (wizard, view) =>
                    {
                        // Both identifiers are captured first, because the reload replaces Suite
                        // and may remove the view.
                        var suiteIdentifier = Suite.Identifier;
                        var viewIdentifier = view?.Identifier;
                        if (viewIdentifier != null)
                        {
                            // Closes the open panel views for this view before the definitions are
                            // reloaded.
                            ActiveTaskPaneViews.RemoveTaskPaneViewByViewIdentifier(viewIdentifier, true);
                        }
                        // Order matters: settings are reloaded, then all connector definitions,
                        // then the fresh suite is fetched and the wizard is re-initialised with
                        // it, so views and commands come from the new definitions.
                        SeoToolsSettings.Instance.Init(false);
                        ConnectorManager.Instance.Value.Init();
                        var suite = ConnectorManager.Instance.Value.GetInitializedSuite(suiteIdentifier);
                        Init(suite);
                        Init();
                        // With no current view there is nothing to reopen, so listeners are not
                        // notified.
                        if (viewIdentifier == null)
                        {
                            return;
                        }
                        SetView(viewIdentifier);
                        // Listeners are told which view to restore only after that view has been
                        // selected again.
                        Reload?.Invoke(this, new ConnectorReloadEventArgs(viewIdentifier));
                    }
                });
            }

            return commands;
        }
    }
}
