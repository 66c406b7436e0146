using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Connectors.UI;
using SeoTools.UI.TaskPaneWizard;
using SeoTools.UI.TaskPaneWizard.Views;
using SeoTools.Utils;

namespace SeoTools.Connectors
{
    public class ConnectorWizard : TaskPaneWizard
    {
        public override string Identifier => this.Suite.Identifier;
        public override string Title => this.Suite.Title;
        public override bool RequirePro => true;
        public override bool IsSponsored => this.Suite.IsSponsored;
        public override string CustomIconId => this.Suite.CustomIconId;

        public event EventHandler<ConnectorReloadEventArgs> Reload;

        public Suite Suite { get; private set; }

        public void Init(Suite suite)
        {
            Suite = suite ?? throw new ArgumentNullException(nameof(suite));
        }

        public override IEnumerable<TaskPaneWizardView> GetViews()
        {
            return Suite.GetWizardViews();
        }

        /// <summary>
        /// A suite without an authenticator always counts as signed in.
        /// </summary>
        public override bool IsAuthenticated => (Suite.Authenticator == null) || Suite.Authenticator.IsAuthenticated();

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
            var commands = GetAllCommands();
            var transferLicense = Suite.GetSettingsCommand();
            // When signed out, the settings command is listed before all others.
            if (transferLicense != null)
                commands = (new[] {transferLicense}).Concat(commands);
            return commands;
        }

        protected override IEnumerable<TaskPaneWizardCommand> GetSignedInCommands()
        {
            // Copied so the debug commands can be appended after the shared ones.
            var list = new List<TaskPaneWizardCommand>(GetAllCommands());
            if (SeoToolsSettings.Instance.DebugMode)
            {
                list.Add(new TaskPaneWizardCommand { Title = L10.Get("L_connectorsDebug"), CommandHandler = (a, b) => ShowDebugger(b) });
                list.Add(new TaskPaneWizardCommand { Title = L10.Get("L_connectorsDebugResults"), CommandHandler = (a, b) => ShowDebugResults(b) });
            }
            
            return list;
        }

        private IEnumerable<TaskPaneWizardCommand> GetAllCommands()
        {
            var list = new List<TaskPaneWizardCommand>();

            var help = Suite.GetHelpCommand();
            if (help != null)
                list.Add(help);

            // Sponsored suites omit the generic API help entry.
            if (!Suite.IsSponsored)
            {
                list.Add(new TaskPaneWizardCommand { Title = L10.Get("L_connectorsHelpAPIConnector"), CommandHandler = (a, b) => ConnectorsDataTemplateLoader.ConnectorAPIHelp() });
            }

            var source = Suite.GetSourceCommand();
            if (source != null)
                list.Add(source);

            var author = Suite.GetAuthorCommand();
            if(author != null)
                list.Add(author);

            if (SeoToolsSettings.Instance.DebugMode)
            {
                list.Add(new TaskPaneWizardCommand { Title = L10.Get("L_connectorsShowLastData"), CommandHandler = (x, c) => ShowLastRequestResults(c) });
            }

            return list;
        }

        
        private async void ShowDebugger(TaskPaneWizardView view)
        {
            // Connector key is the suite identifier, the API separator, then the view identifier.
            var connector = ConnectorManager.Instance.Value.GetInitializedConnector(Suite.Identifier + AbstractConnector.ApiSeparator + view.Identifier);
            // A view's own page cursor takes precedence over the wizard's.
            var pageCursor = view.GetPageCursor != null ? view.GetPageCursor() : GetPageCursor();
            ConnectorModel model = await connector.GetModel(view.GetValues(), pageCursor);
            var debugger = new UIRazorEditorController(model, connector.GetRazorTemplate);
            debugger.ShowDialog();
        }

        private async void ShowDebugResults(TaskPaneWizardView view)
        {
            // Returns before any connector request is made when validation fails.
            if (!ValidateViewFromDebugger())
            {
                return;
            }

            var connector = ConnectorManager.Instance.Value.GetInitializedConnector(Suite.Identifier + AbstractConnector.ApiSeparator + view.Identifier);
            var pageCursor = view.GetPageCursor != null ? view.GetPageCursor() : GetPageCursor();
            ConnectorModel model = await connector.GetModel(view.GetValues(), pageCursor);
            await connector.ShowDebugger(model, pageCursor);
        }


        void ShowLastRequestResults(TaskPaneWizardView view)
        {
            // Captured before Init(suite) replaces Suite, so the lookup uses the identifier of the
            // suite being reloaded.
            string identifier = this.Suite.Identifier;
            string storedView = view == null ? null : view.Identifier;
            if (storedView != null)
            {
                // The open view is closed before the reload and reopened afterwards by its
                // identifier.
                TaskPaneNavigator.ClosePane(storedView, true);
            }

            SeoToolsSettings.Instance.Init(false); // settings load whole connector list from servers dramatically increasing startup delay

            ConnectorManager.Instance.Value.Init();
            // A null result here makes Init(suite) throw ArgumentNullException, which aborts the
            // reload.
            var suite = ConnectorManager.Instance.Value.GetInitializedSuite(identifier); //refresh with new connector settings

            // The refreshed suite is assigned before Init() so that everything reading Suite
            // during the rebuild sees the new connector settings rather than the stale instance.
            Init(suite);
            Init();
            if (storedView != null)
            {
                SetView(storedView);
            }
            // Raised last, after the wizard is rebuilt; the argument is null when no view was
            // open.
            Reload?.Invoke(this, new ConnectorReloadEventArgs(storedView));
        }
    }
}
