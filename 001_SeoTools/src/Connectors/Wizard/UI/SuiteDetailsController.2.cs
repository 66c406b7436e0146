using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SeoToolsConnectorApi.Common;
using SeoTools.Utils;
using SeoToolsUI.Connectors.SuiteDetails;
using SeoToolsUI.Shared;
using SeoToolsUI.Shared.Commands;

namespace SeoTools.Connectors.Wizard.UI
{
    /// <summary>
    /// Backs the suite details panel and keeps its version list, installed marker and command
    /// states in step with the repository.
    /// </summary>
    public class SuiteDetailsController
    {
        private readonly IWizardConnectorRepository repository;
        private WizardSuite selectedSuite;
        private RevisionVersionMap versions;
        private readonly UISuiteDetailsModel model;

        public UISuiteDetailsModel Model => model;

        public event EventHandler Changing;
        public event EventHandler Finished;


        public SuiteDetailsController(IWizardConnectorRepository repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
            model = new UISuiteDetailsModel
            {
                Install = new AsyncRelayCommand(Install, CanInstall),
                Update = new AsyncRelayCommand(Update, CanUpdate),
                Remove = new RelayCommand(Remove, CanRemove)
            };
        }

        public void ShowSuite(WizardSuite suite)
        {
            selectedSuite = suite;
            versions = new RevisionVersionMap();

            foreach (var revision in suite.Suite.Revisions)
            {
                versions.Add(revision, new UISuiteVersionModel
                {
                    Version = revision.Number.ToString(),
                    Date = revision.TimeStamp.LocalDateTime,
                    IsInstalled = revision == selectedSuite.InstalledRevision
                });
            }
            
            // Only the button's look changes for these ids; whether removal can run is still
            // decided by CanRemove.
            Model.UninstallButtonAppearance = HideButtons().Contains(suite.Id) ? "Hidden" : "Visible";

            Model.Title = selectedSuite.Suite.Name;
            Model.Author = CreateLinkModel(selectedSuite.Suite.Author);
            Model.Documentation = CreateLinkModel(selectedSuite.Suite.HelpUrl);
            // GithubUrl must be non-null here, unlike the author and help links, which may be
            // absent.
            Model.Source = CreateLinkModel(selectedSuite.Suite.GithubUrl.AbsoluteUri);
            Model.Versions = new System.Collections.ObjectModel.ObservableCollection<UISuiteVersionModel>(versions.VersionsByRevision);
            // With nothing installed the first listed version is preselected; a suite with no
            // revisions makes First() throw.
            Model.SelectedVersion = (selectedSuite.InstalledRevision != null) ? versions.VersionsByRevision[selectedSuite.InstalledRevision] : Model.Versions.First();
        }

        public string[] HideButtons()
        {
            return new string[]{"chromeapps","webmasters","chromewebstore"};
        }

        private async Task Install()
        {
            Changing?.Invoke(this, new EventArgs());

            try
            {
                var toInstall = versions.RevisionsByVersion[Model.SelectedVersion];
                try
                {
                    await repository.Install(selectedSuite, toInstall);
                }
                catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    // Returning here still runs the outer finally, so Finished is raised on
                    // handled failures too. Exceptions the handler rejects propagate after
                    // Finished.
                    return;
                }

                // Local state changes only after the repository call succeeded, so a failed
                // install leaves the old marker.
                selectedSuite.InstalledRevision = toInstall;
                foreach (var v in Model.Versions)
                    v.IsInstalled = v == Model.SelectedVersion;
            }
            finally
            {
                Finished?.Invoke(this, new EventArgs());
            }

        }

        private async Task Update()
        {
            Changing?.Invoke(this, new EventArgs());

            try
            {
                // The first mapped revision is the update target, the same one CanUpdate compares
                // against.
                var toInstall = versions.RevisionsByVersion.First();
                try
                {
                    await repository.Install(selectedSuite, toInstall);
                }
                catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    return;
                }

                selectedSuite.InstalledRevision = toInstall;
                foreach (var v in Model.Versions)
                    v.IsInstalled = v == versions.VersionsByRevision[toInstall];

                versions.VersionsByRevision[toInstall].IsInstalled = true;
            }
            finally
            {
                Finished?.Invoke(this, new EventArgs());
            }

        }

        private void Remove()
        {
            Changing?.Invoke(this, new EventArgs());

            try
            {
                try
                {
                    repository.Remove(selectedSuite.Suite.Id);
                }
                catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    return;
                }

                selectedSuite.InstalledRevision = null;
                foreach (var v in Model.Versions)
                    v.IsInstalled = false;
            }
            finally
            {
                Finished?.Invoke(this, new EventArgs());
            }
        }

        private UILinkViewModel CreateLinkModel(Author author)
        {
            if (author == null)
                return null;

            Uri uri = null;
            // A URL that is not absolute leaves uri null: the link still shows, but its command is
            // disabled.
            Uri.TryCreate(author.Url, UriKind.Absolute, out uri);

            return new UILinkViewModel(author.Name, uri, new RelayCommand(() => 
            {
                if (uri != null)
                    Process.Start(uri.ToString());
            }, () => uri != null));
        }

        private UILinkViewModel CreateLinkModel(string url)
        {
            Uri uri = null;
            // A null URL yields no link model at all.
            if (url == null)
                return null;

            Uri.TryCreate(url, UriKind.Absolute, out uri);
           
            return new UILinkViewModel("Learn More", uri, new RelayCommand(() => 
            {
                if (uri != null)
                    Process.Start(uri.ToString());
            }, () => uri != null));            
        }

        private bool CanInstall()
        {
            var selected = Model.SelectedVersion;
            // With no selection, Install stays enabled.
            if (selected == null)
                return true;

            return !selected.IsInstalled;
        }

        private bool CanUpdate()
        {
            // If nothing is installed the lifted comparison is false, so only Install is offered.
            if (selectedSuite?.InstalledRevision?.Number < versions?.RevisionsByVersion.First().Number)
                return true;

            return false;
        }

        private bool CanRemove()
        {
            return selectedSuite?.InstalledRevision != null;
        }

        /// <summary>
        /// Two-way map so the selected UI row can be turned back into its revision.
        /// </summary>
        private class RevisionVersionMap : Map<Revision, UISuiteVersionModel>
        {
            public Indexer<Revision, UISuiteVersionModel> VersionsByRevision => Forward;

            public Indexer<UISuiteVersionModel, Revision> RevisionsByVersion => Reverse;
        }
    }
}
