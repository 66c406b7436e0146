/*
 * Drives the details pane for one connector suite. ShowSuite builds a version list from the
 * suite's revisions and fills in the title, links and selected version. The Install, Update and
 * Remove commands change what is installed through the repository. A two-way map between revisions
 * and version rows lets a command go from the selected row back to its revision. Each command
 * raises Changing before it works and Finished afterwards, even when the repository call fails and
 * the error is reported instead.
 */
using SeoToolsConnectorApi.Common;
using SeoToolsUI.Shared;
using SeoToolsUI.Shared.Commands;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SeoTools.Utils;
using SeoToolsUI.Connectors.SuiteDetails;

namespace SeoTools.Connectors.Wizard.UI
{
    public class SuiteDetailsController
    {
        private readonly IWizardConnectorRepository _repository;
        private WizardSuite _suite;
        private RevisionMap _revisionMap;

        public UISuiteDetailsModel Model { get; }

        public event EventHandler Changing;
        public event EventHandler Finished;

        public SuiteDetailsController(IWizardConnectorRepository repository)
        {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            // Install is enabled unless the selected version is already installed. Update is
            // enabled only when the installed revision number is below that of the first revision,
            // which Update treats as newest. Remove is enabled only when something is installed.
            // With no suite shown, the lifted comparison with null is false, so Update stays
            // disabled.
            Model = new UISuiteDetailsModel
            {
                Install = new AsyncRelayCommand(Install, () => Model.SelectedVersion?.IsInstalled != true),
                Update = new AsyncRelayCommand(Update, () =>_suite?.InstalledRevision?.Number < _revisionMap?.Revisions.First().Number),
                Remove = new RelayCommand(Remove, () => _suite?.InstalledRevision != null),
            };
        }

        public void ShowSuite(WizardSuite suite)
        {
            _suite = suite;
            // A fresh map per suite means rows from a previously shown suite cannot resolve to
            // revisions.
            _revisionMap = new RevisionMap();
            foreach (var revision in _suite.Suite.Revisions)
            {
                // A row is marked installed when its revision equals the suite's installed
                // revision.
                _revisionMap.Add(revision, new UISuiteVersionModel
                {
                    Version = revision.Number.ToString(),
                    Date = revision.TimeStamp.LocalDateTime,
                    IsInstalled = revision == _suite.InstalledRevision
                });
            }
           // The uninstall button is collapsed for suites whose Id is in HideButtons' fixed list,
           // compared exactly.
           Model.UninstallButtonAppearance = HideButtons().Contains(suite.Id) ? "Collapsed" : "Visible";

            Model.Title = _suite.Suite.Name;
            Model.Author = CreateAuthorLink(_suite.Suite.Author);
            Model.Documentation = CreateLink(_suite.Suite.HelpUrl);
            Model.Source = CreateLink(_suite.Suite.GithubUrl.AbsoluteUri);
            Model.Versions = new System.Collections.ObjectModel.ObservableCollection<UISuiteVersionModel>(_revisionMap.Models);
            // Preselects the installed version's row, or the first row otherwise.
            Model.SelectedVersion = _suite.InstalledRevision != null ? _revisionMap.Models[_suite.InstalledRevision] : Model.Versions.First();
        }

        public string[] HideButtons()
        {
            return new string[] { "GoogleSearchConsole", "GoogleSheets", "Majestic", "GoogleAnalytics" };
        }

        private async Task Install()
        {
            Changing?.Invoke(this, new EventArgs());
            try
            {
                // Resolves the selected row back to its revision through the reverse map.
                var revision = _revisionMap.Revisions[Model.SelectedVersion];
                try
                {
                    await _repository.Install(_suite, revision);
                } catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    return;
                }
                // Local state and row flags change only after a successful install, leaving
                // exactly the selected row marked installed.
                _suite.InstalledRevision = revision;
                foreach (var version in Model.Versions)
                {
                    version.IsInstalled = version == Model.SelectedVersion;
                }
            } finally
            {
                Finished?.Invoke(this, new EventArgs());
            }
        }

        private async Task Update()
        {
            Changing?.Invoke(this, new EventArgs());
            try
            {
                // Update always installs the first revision, the one the Update predicate compares
                // against.
                var revision = _revisionMap.Revisions.First();
                try
                {
                    await _repository.Install(_suite, revision);
                }
                catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    return;
                }
                _suite.InstalledRevision = revision;
                foreach (var version in Model.Versions)
                {
                    version.IsInstalled = version == _revisionMap.Models[revision];
                }
                _revisionMap.Models[revision].IsInstalled = true;
            } finally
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
                    // Remove is synchronous and keyed by suite Id, not by revision.
                    _repository.Remove(_suite.Suite.Id);
                } catch (Exception ex) when (WizardErrorHandler.Handle(ex))
                {
                    return;
                }
                // Clearing the installed revision turns Remove's predicate false and re-enables
                // Install for every row.
                _suite.InstalledRevision = null;
                foreach (var version in Model.Versions)
                {
                    version.IsInstalled = false;
                }
            } finally
            {
                Finished?.Invoke(this, new EventArgs());
            }
        }

        private UILinkViewModel CreateAuthorLink(Author author)
        {
            if (author == null)
            {
                return null;
            }
            // An unparseable or relative URL leaves uri null. The link is still built, but its
            // command is disabled and does nothing.
            Uri.TryCreate(author.Url, UriKind.Absolute, out var uri);
            return new UILinkViewModel(author.Name, uri, new RelayCommand(() =>
            {
                if (uri != null)
                {
                    // Starting a process with a URL string opens it through the shell, normally in
                    // the default browser.
                    Process.Start(uri.ToString());
                }
            }, () => uri != null));
        }

        private UILinkViewModel CreateLink(string url)
        {
            if (url == null)
            {
                return null;
            }
            Uri.TryCreate(url, UriKind.Absolute, out var uri);
            // Generic links always show the fixed text link.
            return new UILinkViewModel("link", uri, new RelayCommand(() =>
            {
                if (uri != null)
                {
                    Process.Start(uri.ToString());
                }
            }, () => uri != null));
        }

        /// <summary>
        /// Models maps a revision to its row; Revisions maps a row back to its revision.
        /// </summary>
        private class RevisionMap : Map<Revision, UISuiteVersionModel>
        {
            public Indexer<Revision, UISuiteVersionModel> Models => Forward;
            public Indexer<UISuiteVersionModel, Revision> Revisions => Reverse;
        }
    }
}
